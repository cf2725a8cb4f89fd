namespace Dorrivan.DeviceAppEvo.Core
{
	/// <summary>
	/// None is the first member and so the default value.
	/// </summary>
	public enum DeviceError
	{
		None,
		TimeoutError,
		DeviceConnectionError,
		ParseQrCodeError,
		NoNetworkError
	}
}
