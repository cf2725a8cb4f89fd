/*
 * ValidateDevice results come back as success, a data error or a connection failure; SaveDevice
 * and ForceSaveDevice results come back through SavedDeviceSuccessfully.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface ISaveDeviceViewModel
    {
        event Action<Device> ValidateDevice;
        event Action<Device> SaveDevice;
        event Action<Device> ForceSaveDevice;
        void ValidatedDeviceSuccessfully(Device device);
        void ValidateDeviceDataFailed(DeviceValidationError deviceValidationError);
        void ValidateDeviceConnectionFailed(Device device);
        void SavedDeviceSuccessfully(Device device);
    }
}
