namespace Dorrivan.DeviceAppEvo.QrScan.Contracts
{
    /// <summary>
    /// Interface for an parser which parses relevant scanned informations of dorrivan devices from an string.
    /// </summary>
    public interface IScannedDeviceInformationParser
    {
        /// <summary>
        /// Parses the specified string into an <see cref="ScannedDeviceInformation"/>.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="scannedDeviceInformation">If the parsing was successfull contains the parsed object. Else contains <c>null</c>.</param>
        /// <returns><c>true</c> if the parsing was successfull; otherwise <c>false</c>.</returns>
        bool TryParse(string s, out ScannedDeviceInformation scannedDeviceInformation);
    }
}
