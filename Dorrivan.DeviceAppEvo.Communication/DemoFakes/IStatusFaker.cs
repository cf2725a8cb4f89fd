/*
 * Contract for producing the next simulated status from a given device.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    public interface IStatusFaker
    {
        Device GetNewStatus(Device device);
    }
}
