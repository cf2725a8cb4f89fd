/*
 * Picks a resulting Device from its current and historic states.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface IDeviceStateFilter
    {
        Device FilterDeviceState(Device currentState, Device[] historicStates);
    }
}
