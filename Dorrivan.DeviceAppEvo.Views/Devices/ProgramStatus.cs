namespace Dorrivan.DeviceAppEvo.Views.Devices
{
    /// <summary>
    /// Indicates to the status of a device.
    /// </summary>
    public enum ProgramStatus
    {
        /// <summary>
        /// Default value for a device whose status is not known.
        /// </summary>
        Unknown,
        ProgramRunning,
        ProgramWarning,
        ProgramError,
        ProgramOk,
        ProgramNok,
        Standby
    }
}
