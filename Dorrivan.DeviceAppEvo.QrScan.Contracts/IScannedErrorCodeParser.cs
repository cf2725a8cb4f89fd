namespace Dorrivan.DeviceAppEvo.QrScan.Contracts
{
    /// <summary>
    /// Interface for an parser which parses relevant scanned informations of dorrivan errorcodes from an string.
    /// </summary>
    public interface IScannedErrorCodeParser
    {
        /// <summary>
        /// Parses the specified string into an <see cref="ScannedErrorCode"/>.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="result">If the parsing was successfull contains the parsed object. Else contains <c>null</c>.</param>
        /// <returns><c>true</c> if the parsing was successfull; otherwise <c>false</c>.</returns>
        bool TryParse(string s, out ScannedErrorCode result);
    }
}
