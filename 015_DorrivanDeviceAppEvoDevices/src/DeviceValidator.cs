using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceValidator : IDeviceValidator
    {
        public DeviceValidator()
        {
        }

        public bool HasDuplicateDesignator(Device device, Device[] storedDevices)
        {
            string serialNumber = device.SerialNumber;
            string designator = device.Designation;

            return HasDuplicateDesignator(designator, serialNumber, storedDevices);
        }

        /// <summary>
        /// A device never clashes with its own serial number. Both names are trimmed, so "A "
        /// equals "A". A null Designation on a stored device throws.
        /// </summary>
        public bool HasDuplicateDesignator(string designator, string serialNumber, Device[] storedDevices)
        {
            return storedDevices.Any(d => d.SerialNumber != serialNumber && d.Designation.Trim() == designator.Trim());
        }

        public bool HasDuplicateIpAddress(Device device, Device[] storedDevices)
        {
            return storedDevices.Any(d => d.SerialNumber != device.SerialNumber && d.IpAddress == device.IpAddress);
        }

        public bool HasChangedIpAddress(Device device, Device[] storedDevices)
        {
            return storedDevices.Any(d => d.SerialNumber == device.SerialNumber && d.IpAddress != device.IpAddress);
        }

        public void HasPlausibleData(Device device, System.Action onPlausibleData, System.Action<DeviceValidationError> onImplausibleData)
        {
            // Errors are combined as flags, so both invalid flags can be reported together.
            DeviceValidationError validationError = 0;

            if (string.IsNullOrWhiteSpace(device.Designation))
            {
                validationError |= DeviceValidationError.InvalidDesignation;
            }

            if (!IsValidIpAddress(device.IpAddress))
            {
                validationError |= DeviceValidationError.InvalidIpAddress;
            }
                
            if (validationError == 0)
            {
                onPlausibleData();
            }
            else 
            {
                onImplausibleData(validationError);
            }
        }

        private bool IsValidIpAddress(string s)
        {
            if (s == null)
            {
                return false;
            }

            string[] parts = s.Split('.');
            return
                parts.Length == 4 &&
                parts.All(part => int.TryParse(part, out int _)) &&
                parts.All(part =>
                {
                    int i = int.Parse(part);
                    return 0 <= i && i <= 255;
                }) &&
                parts.Any(part => int.Parse(part) != 0)
            ;
        }
    }
}
