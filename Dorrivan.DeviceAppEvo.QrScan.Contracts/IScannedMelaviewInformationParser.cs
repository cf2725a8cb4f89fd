using System.Collections.Generic;
using System.Net;

namespace Dorrivan.DeviceAppEvo.QrScan.Contracts
{
    /// <summary>
    /// Interface for an parser which parses a string into melaview ip addresses.
    /// </summary>
    public interface IScannedMelaviewInformationParser
    {
        /// <summary>
        /// Parses the specified string into <see cref="IPAddress"/> objects.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <param name="ipAddresses">If the parsing was successfull contains the parsed objects. Else contains <c>null</c>.</param>
        /// <returns><c>true</c> if the parsing was successfull; otherwise <c>false</c>.</returns>
        bool TryParseMelaviewIpAddresses(string s, out List<IPAddress> ipAddresses);
    }
}
