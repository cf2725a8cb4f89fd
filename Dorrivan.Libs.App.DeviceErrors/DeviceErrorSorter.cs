/*
 * Orders device errors by device, then by error code within a device, using the default string
 * comparer and deferred execution.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.DeviceErrors
{
    class DeviceErrorSorter
    {
        public IEnumerable<DeviceError> SortDeviceErrors(IEnumerable<DeviceError> data)
        {
            return data.OrderBy(deviceError => deviceError.Device).ThenBy(deviceError => deviceError.ErrorCode);
        }
    }
}
