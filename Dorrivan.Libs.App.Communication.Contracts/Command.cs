namespace Dorrivan.Libs.App.Communication.Contracts
{
    /// <summary>
    /// Numeric values are explicit; Unknown is 0, which is also default(Command).
    /// </summary>
    public enum Command
    {
        Unknown = 0,
        GetDevices = 1,
        SealCheckTransmission = 2,
        /// <summary>
        /// Sent by its name, so the name must stay as it is.
        /// </summary>
        TransmitFilesToMelDoc = 3
    }
}
