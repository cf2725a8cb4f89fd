/*
 * Contract for registering a device and getting its next simulated status.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    public interface IDeviceStatusFaker
    {
        void RegisterDevice(Device device);

        Device UpdateDevice(Device device);
    }
}
