/*
 * LoadDevices requests the device list, and OnLoadedDevices delivers it back.
 */
using System;
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface ILoadDevicesViewModel
    {
        event Action LoadDevices;
        void OnLoadedDevices(IEnumerable<Device> devices);
    }
}
