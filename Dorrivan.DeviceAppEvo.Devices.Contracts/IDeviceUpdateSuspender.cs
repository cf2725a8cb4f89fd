/*
 * A settable flag marking whether device updates are suspended.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    public interface IDeviceUpdateSuspender
    {
        bool SuspendDeviceUpdate { get; set; }
    }
}
