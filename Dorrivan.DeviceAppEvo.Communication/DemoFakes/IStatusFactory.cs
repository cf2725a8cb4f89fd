/*
 * Contract for creating a new simulated device status from scratch.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    internal interface IStatusFactory
    {
        Device CreateStatus();
    }
}
