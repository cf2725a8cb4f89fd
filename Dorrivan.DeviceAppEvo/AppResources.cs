namespace Dorrivan.DeviceAppEvo
{
    /// <summary>
    /// Text keys the App's integrations hand to the localizer or to the view models, each equal to its key name.
    /// </summary>
    internal static class AppResources
    {
        public const string ArchivingSealChecks = nameof(ArchivingSealChecks);
        public const string Cancel = nameof(Cancel);
        public const string ConnectMelaviewError_InvalidQrCode = nameof(ConnectMelaviewError_InvalidQrCode);
        public const string ConnectMelaviewError_Ip = nameof(ConnectMelaviewError_Ip);
        public const string DeviceValidationError_InvalidIpAddress = nameof(DeviceValidationError_InvalidIpAddress);
    }
}
