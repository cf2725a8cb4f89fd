/*
 * Pulls an IPv4 address and serial number out of scanned text shaped like "IP:a.b.c.d SN:serial".
 * It returns false with a null result when the text is blank or holds no such pair.
 */
using System.Text.RegularExpressions;
using Dorrivan.DeviceAppEvo.QrScan;
using Dorrivan.DeviceAppEvo.QrScan.Contracts;

namespace Dorrivan.DeviceAppEvo.QrScan
{
    public class ScannedDeviceInformationParser : IScannedDeviceInformationParser
    {
        public bool TryParse(string s, out ScannedDeviceInformation scannedDeviceInformation)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                scannedDeviceInformation = null;
                return false;
            }

            const string pattern = @"IP:(\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b)\s+SN:([0-9A-Za-z\-+]+)";
            var result = System.Text.RegularExpressions.Regex.Match(s, pattern);

            if (!result.Success)
            {
                scannedDeviceInformation = null;
                return false;
            }
            else
            {
                scannedDeviceInformation = new ScannedDeviceInformation
                {
                    IpAddress = result.Groups[1].Value,
                    SerialNumber = result.Groups[2].Value,
                };

                return true;
            }
        }
    }
}
