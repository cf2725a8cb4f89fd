/*
 * Extracts an error code and device serial from scanned text like "EV:digits SN:serial". Blank or
 * non-matching text yields false and a null result.
 */
using System.Text.RegularExpressions;
using Dorrivan.DeviceAppEvo.QrScan.Contracts;

namespace Dorrivan.DeviceAppEvo.QrScan
{
    class ScannedErrorCodeParser : IScannedErrorCodeParser
    {
        public bool TryParse(string s, out ScannedErrorCode result)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                result = null;
                return false;
            }

            // The code stays a digit string, so leading zeros survive: "EV:042 SN:AB-1" gives
            // "042" and "AB-1". Only the first match is used.
            const string pattern = @"EV:([0-9]+)\s+SN:([0-9A-Za-z\-+]+)";
            var match = System.Text.RegularExpressions.Regex.Match(s, pattern);

            if (!match.Success)
            {
                result = null;
                return false;
            }
            else
            {
                result = new ScannedErrorCode
                {
                    ErrorCode = match.Groups[1].Value,
                    DeviceSerialNumber = match.Groups[2].Value,
                };

                return true;
            }
        }
    }
}
