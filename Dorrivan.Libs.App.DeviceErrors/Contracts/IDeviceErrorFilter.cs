/*
 * Narrows device error entries to those that match one filter's criterion.
 */
using System.Collections.Generic;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.DeviceErrors.Contracts
{
    public interface IDeviceErrorFilter
    {
        IEnumerable<DeviceError> Filter(IEnumerable<DeviceError> deviceErrors);
    }
}
