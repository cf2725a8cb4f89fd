namespace Dorrivan.DeviceAppEvo.Core
{
	public enum DeviceState
	{
		/// <summary>
		/// Set to -1 so that Default keeps the zero value of a fresh enum.
		/// </summary>
		NotConnected = -1,
		Default,
		Unknown,
		StandBy,
		ProgramRunning,
		ProgramFinished,
		ProgramCancelled,
		DeviceWarning,
		DeviceError,
		DoorOpened,
		DoorClosed,
		Busy,
	}
}
