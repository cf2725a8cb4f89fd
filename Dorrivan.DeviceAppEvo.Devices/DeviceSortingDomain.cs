/*
 * Orders devices by Ordinal, breaking ties by TimestampAdded, and renumbers a sequence's ordinals
 * 0, 1, 2 and onward in its current order.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    public class DeviceSortingDomain : IDeviceSortingDomain
    {
        public DeviceSortingDomain()
        {
        }
        public IEnumerable<Device> OrderDevices(IEnumerable<Device> devices)
        {
            return devices.OrderBy(device=> device.Ordinal).ThenBy(device=>device.TimestampAdded).ToArray();
        }

        public IEnumerable<Device> UpdateOrdinalsFromDeviceOrder(IEnumerable<Device> devices)
        {
            int ordinal = 0;
            foreach(var device in devices) 
            {
                device.Ordinal = ordinal;
                yield return device;
                ordinal++;
            }
        }
    }
}
