/*
 * Keeps errors whose device, with leading and trailing line breaks trimmed, equals the configured
 * type; a null or empty type keeps every error, and an error with a null device never matches a
 * non-empty type.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.DeviceErrors.Contracts;

namespace Dorrivan.Libs.App.DeviceErrors
{
    class DeviceTypeDeviceErrorFilter : IDeviceErrorFilter
    {
        private readonly string _deviceType;

        public DeviceTypeDeviceErrorFilter(string deviceType)
        {
            _deviceType = deviceType;
        }

        public IEnumerable<DeviceError> Filter(IEnumerable<DeviceError> deviceErrors)
        {
            return deviceErrors.Where(deviceError => string.IsNullOrEmpty(_deviceType) ||
                                                     deviceError.Device?.Trim(new char[] {'\r', '\n'}) == _deviceType);
        }
    }
}
