/*
 * Orders a device sequence, or writes each device's ordinal back from the sequence order given.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using System.Collections.Generic;

    using Dorrivan.DeviceAppEvo.Core;

    public interface IDeviceSortingDomain
    {
        IEnumerable<Device> OrderDevices(IEnumerable<Device> devices);

        IEnumerable<Device> UpdateOrdinalsFromDeviceOrder(IEnumerable<Device> devices);
    }
}
