namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using System.Collections.Generic;

    using Dorrivan.DeviceAppEvo.Core;

    /// <summary>
    /// Tells whether two devices are the same device.
    /// </summary>
    public interface IDeviceComparer : IEqualityComparer<Device>
    {
    }
}
