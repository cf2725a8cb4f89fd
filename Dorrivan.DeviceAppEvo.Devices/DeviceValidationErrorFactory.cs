/*
 * Returns the fixed DeviceValidationError value for a duplicate IP address or a duplicate
 * designation, with no state or input.
 */
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceValidationErrorFactory : IDeviceValidationErrorFactory
    {
        public DeviceValidationErrorFactory()
        {
        }

        public DeviceValidationError CreateDuplicateIpAddressError()
        {
            return DeviceValidationError.DuplicateIpAddress;
        }

        public DeviceValidationError CreateDuplicateDesignationError()
        {
            return DeviceValidationError.DuplicateDesignation;
        }
    }
}
