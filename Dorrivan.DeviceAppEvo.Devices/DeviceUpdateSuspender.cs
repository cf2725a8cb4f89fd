/*
 * Holds one flag for suspending device updates; it is registered as a singleton, so every resolver
 * shares it.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceUpdateSuspender : IDeviceUpdateSuspender
    {
        public DeviceUpdateSuspender()
        {
        }

        public bool SuspendDeviceUpdate { get; set; }
    }
}
