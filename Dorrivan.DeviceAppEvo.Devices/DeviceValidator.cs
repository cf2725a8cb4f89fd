/*
 * Checks a device against stored devices for clashing designations or IP addresses, and checks its
 * own data for plausibility. Stored entries with the same serial number are treated as the device
 * itself and are skipped by both duplicate checks.
 */
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceValidator : IDeviceValidator
    {
        private readonly IpAddressValidator _ipAddressValidator = new IpAddressValidator();

        public DeviceValidator()
        {
        }

        public bool HasDuplicateDesignator(Device device, Device[] storedDevices)
        {
            string serialNumber = device.SerialNumber;
            string designator = device.Designation;

            return HasDuplicateDesignator(designator, serialNumber, storedDevices);
        }

        public bool HasDuplicateDesignator(string designator, string serialNumber, Device[] storedDevices)
        {
            // Both sides are trimmed and compared case-sensitively, so "Kitchen " clashes with
            // "Kitchen" but not with "kitchen".
            return storedDevices.Any(d => d.SerialNumber != serialNumber && d.Designation.Trim() == designator.Trim());
        }

        public bool HasDuplicateIpAddress(Device device, Device[] storedDevices)
        {
            // IP addresses are compared as exact strings, without trimming.
            return storedDevices.Any(d => d.SerialNumber != device.SerialNumber && d.IpAddress == device.IpAddress);
        }

        public bool HasChangedIpAddress(Device device, Device[] storedDevices)
        {
            // True when the stored entry for this serial number has a different IP address.
            return storedDevices.Any(d => d.SerialNumber == device.SerialNumber && d.IpAddress != device.IpAddress);
        }

        public void HasPlausibleData(Device device, System.Action onPlausibleData, System.Action<DeviceValidationError> onImplausibleData)
        {
            DeviceValidationError validationError = DeviceValidationError.None;

            if (string.IsNullOrWhiteSpace(device.Designation))
            {
                // Errors are combined as flags, so a blank designation with a bad IP reports
                // InvalidDesignation | InvalidIpAddress in one call; exactly one of the two
                // callbacks runs.
                validationError |= DeviceValidationError.InvalidDesignation;
            }

            if (!_ipAddressValidator.IsValidIpAddress(device.IpAddress))
            {
                validationError |= DeviceValidationError.InvalidIpAddress;
            }
                
            if (validationError == DeviceValidationError.None)
            {
                onPlausibleData();
            }
            else 
            {
                onImplausibleData(validationError);
            }
        }
    }
}
