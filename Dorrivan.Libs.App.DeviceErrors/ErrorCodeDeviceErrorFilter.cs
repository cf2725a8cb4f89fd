/*
 * Keeps errors whose code contains the configured fragment, ignoring case by lowercasing both
 * sides, so "e12" matches "ERR-E123"; a null, empty or whitespace fragment keeps every error.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.DeviceErrors.Contracts;

namespace Dorrivan.Libs.App.DeviceErrors
{
    class ErrorCodeDeviceErrorFilter : IDeviceErrorFilter
    {
        private readonly string _errorCodePart;

        public ErrorCodeDeviceErrorFilter(string errorCodePart)
        {
            _errorCodePart = errorCodePart;
        }

        public IEnumerable<DeviceError> Filter(IEnumerable<DeviceError> deviceErrors)
        {
            return deviceErrors.Where(
                error => string.IsNullOrWhiteSpace(_errorCodePart) ||
                         error.ErrorCode.ToLower().Contains(_errorCodePart.ToLower()));
        }
    }
}
