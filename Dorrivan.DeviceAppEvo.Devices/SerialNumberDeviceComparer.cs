/*
 * Treats two devices as equal when their serial numbers match, ignoring every other field. Hashing
 * only the serial number keeps GetHashCode consistent with Equals.
 */
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    internal class SerialNumberDeviceComparer : IDeviceComparer, IEqualityComparer<Device>
    {
        public bool Equals(Device x, Device y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            // Reached only when the references differ, so one null and one non-null device compare
            // unequal.
            if (x == null || y == null)
            {
                return false;
            }

            return x.SerialNumber == y.SerialNumber;
        }

        public int GetHashCode(Device obj)
        {
            return obj.SerialNumber.GetHashCode();
        }
    }
}
