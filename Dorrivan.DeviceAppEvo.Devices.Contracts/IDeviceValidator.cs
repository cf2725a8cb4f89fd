/*
 * Checks a device against stored devices for duplicate designators, duplicate or changed IP
 * addresses.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using System;

    using Dorrivan.DeviceAppEvo.Core;

    public interface IDeviceValidator
    {
        bool HasDuplicateDesignator(Device device, Device[] storedDevices);

        bool HasDuplicateIpAddress(Device device, Device[] storedDevices);

        bool HasChangedIpAddress(Device device, Device[] storedDevices);

        /// <summary>
        /// Answers through callbacks instead of a return value; the failure callback receives the
        /// DeviceValidationError.
        /// </summary>
        void HasPlausibleData(Device device, Action onPlausibleData, Action<DeviceValidationError> onImplausibleData);
    }
}
