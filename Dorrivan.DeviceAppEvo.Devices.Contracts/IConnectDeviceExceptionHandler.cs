/*
 * Takes a pending device connection task plus callbacks for the connected Device or a DeviceError.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using System;
    using System.Threading.Tasks;

    using Dorrivan.DeviceAppEvo.Core;

    public interface IConnectDeviceExceptionHandler
    {
        Task HandleConnectionExceptionAsync(
            Task<Device> connect,
            Action<Device> onSuccess,
            Action<DeviceError> onError);
    }
}
