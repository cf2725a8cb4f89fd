/*
 * Extracts the device type from a serial number: the first valid type contained anywhere in it is
 * chosen, then the whole serial must be four digits, that type and one or more digits. No
 * contained type throws DeviceTypeException; a pattern mismatch throws
 * InvalidSerialNumberException.
 */
using System.Text.RegularExpressions;
using System.Linq;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceTypeShorthandParser : IDeviceTypeShorthandParser
    {
        private readonly string[] _validDeviceTypes;

        private readonly string _serialNumberRegexTemplate = "^([0-9]{4})$DEVICE$([0-9]+)$"; 

        public DeviceTypeShorthandParser(string[] validDeviceTypes)
        {
            _validDeviceTypes = validDeviceTypes;
        }

        public string ParseDeviceTypeFromSerialNumber(string serialNumber)
        {
            // The first contained type wins, so the order of validDeviceTypes matters.
            string deviceType = _validDeviceTypes.FirstOrDefault(serialNumber.Contains);
            if( deviceType != null )
            {
	            // E.g. type "AB" gives ^([0-9]{4})AB([0-9]+)$, which accepts "1234AB5" and rejects
	            // "12AB5".
	            string regex = _serialNumberRegexTemplate.Replace("$DEVICE$", deviceType);
            	if (!System.Text.RegularExpressions.Regex.IsMatch(serialNumber, regex))
            	{
                	throw new InvalidSerialNumberException();
            	}

                return deviceType;
            }

            throw new DeviceTypeException();
        }
    }
}
