/*
 * Events send out a string to connect with, a scanned QR code or a cancel; results come back as a
 * connected Device or a DeviceError.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IConnectDeviceViewModel
    {
        event Action<string> ConnectDevice;
        event Action CancelRequest;
        event Action<string> QrCodeScanned;
        void OnDeviceConnectedSuccessfully(Device device);
        void OnDeviceError(DeviceError error);
    }
}
