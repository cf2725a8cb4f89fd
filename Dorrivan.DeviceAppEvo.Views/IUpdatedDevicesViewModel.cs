/*
 * Receives one changed Device at a time through OnUpdatedDevice.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IUpdatedDevicesViewModel
    {
        void OnUpdatedDevice(Device device);
    }
}
