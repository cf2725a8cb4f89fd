namespace Dorrivan.DeviceAppEvo.Core
{
	/// <summary>
	/// None is the first member and so the default value.
	/// The names are also the text keys DeviceError_{name}, so each stands for its own value.
	/// </summary>
	public enum DeviceError
	{
		None,
		TimeoutError,
		DeviceConnectionError,
		ParseQrCodeError,
		NoNetworkError,
		Timeout,
		NotInLocalNetwork,
		CommunicationFailure,
		InvalidQrCode,
		DeviceNotRecognized
	}
}
