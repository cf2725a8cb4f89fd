namespace Dorrivan.DeviceAppEvo.Core
{
	/// <summary>
	/// The device reports, the demo fakes, the filters and the views name the states in their own
	/// words; names for one state share one value, so each reaches the states the others test for.
	/// </summary>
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
		Operational,
		NotAvailable,
		Ready,
		PurificationRunning,
		PurificationWarnings,
		StartReadyRunning,
		StartReadyError,
		StartReadyBusy,
		OfflineReconnecting,
		StrIss,
		StrOp,

		/// <summary>
		/// A device without any reported status yet.
		/// </summary>
		NotPresent = Default,
		Disconnected = NotConnected,
		ConnectionLost = NotConnected,
		Standby = StandBy,
		Running = ProgramRunning,
		Program = ProgramRunning,
		Heating = ProgramRunning,
		PreVacuum = ProgramRunning,
		AfterVacuum = ProgramRunning,
		Sterilizing = ProgramRunning,
		Drying = ProgramRunning,
		Finished = ProgramFinished,
		CycleEnd = ProgramFinished,
		SterilizationFinished = ProgramFinished,
		/// <summary>
		/// The conductivity filter corrects the program result, which counts only at the end of a
		/// program.
		/// </summary>
		Boil = ProgramFinished,
		Interrupted = ProgramCancelled,
		SterilizationCancelled = ProgramCancelled,
		Warning = DeviceWarning,
		Error = DeviceError,
		Malfunction = DeviceError,
		CurrentEventActive = DeviceError,
		EventBlocked = DeviceError,
	}
}
