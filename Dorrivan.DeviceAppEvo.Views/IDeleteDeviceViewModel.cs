/*
 * DeleteDevice carries the device to remove; OnDeletedDevice signals completion.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IDeleteDeviceViewModel
    {
        event Action<Device> DeleteDevice;

        void OnDeletedDevice();
    }
}
