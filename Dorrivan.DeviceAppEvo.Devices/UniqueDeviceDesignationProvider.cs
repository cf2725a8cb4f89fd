/*
 * Chooses a designation for a device. A serial number already in the list reuses that device's
 * designation. Otherwise the device type is used as the designation, with a numeric suffix when
 * another device already holds that name.
 */
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    internal class UniqueDeviceDesignationProvider : IUniqueDeviceDesignationProvider
    {
        public string GetDefaultDeviceDesignation(string deviceType, string serialNumber, Device[] existingDevices)
        {
            if (IsDeviceWithSerialNumberExisting(serialNumber, existingDevices))
            {
                return GetDesignationOfDeviceWithSerialNumber(serialNumber, existingDevices);
            }

            if (IsDesignationTaken(deviceType, existingDevices))
            {
                // The search starts at 2, so if "Pump" and "Pump - 2" are taken, the result is
                // "Pump - 3".
                int suffix = GetDesignationSuffix(deviceType, existingDevices);
                return AppendSuffix(deviceType, suffix);
            }

            return deviceType;
        }

        private static bool IsDesignationTaken(string proposedDesignation, Device[] existingDevices)
        {
            return existingDevices.Any(device => device.Designation == proposedDesignation);
        }

        private bool IsDeviceWithSerialNumberExisting(string serialNumber, Device[] existingDevices)
        {
            return existingDevices.Any(d=>d.SerialNumber == serialNumber);
        }

        private string GetDesignationOfDeviceWithSerialNumber(string serialNumber, Device[] existingDevices)
        {
            // If several devices share the serial number, the first one wins. The preceding Any
            // check ensures a match exists, so First does not throw.
            return existingDevices.First(d=>d.SerialNumber == serialNumber).Designation;
        }

        private int GetDesignationSuffix(string typeName, Device[] existingDevices)
        {
            int suffix = 2;
            // Checks each candidate against every designation and stops at the lowest free one, so
            // gaps are reused: with "Pump" and "Pump - 3" taken, the result is "Pump - 2".
            while (IsDesignationTaken(AppendSuffix(typeName, suffix), existingDevices))
            {
                suffix++;
            }

            return suffix;
        }

        private string AppendSuffix(string typeName, int suffix)
        {
            return $"{typeName} - {suffix}";
        }

        
    }
}
