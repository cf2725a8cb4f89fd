/*
 * Contract for creating a status faker that starts from a given device.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    public interface IStatusFakerFactory
    {
        IStatusFaker CreateStatusFaker(Device device);
    }
}
