/*
 * Awaits a connection task and hands the device to onSuccess, or maps the exception it raised to a
 * DeviceError for onError.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    public class ConnectDeviceExceptionHandler : IConnectDeviceExceptionHandler
    {
        public ConnectDeviceExceptionHandler() { }

        public async Task HandleConnectionExceptionAsync(Task<Device> connect, Action<Device> onSuccess, Action<DeviceError> onError)
        {
            try
            {
                Device device = await connect;
                // onSuccess runs inside the try, so an exception it throws is also reported
                // through onError.
                onSuccess(device);
            }
            catch (Exception e) when (e is TimeoutException || e.InnerException is TimeoutException)
            {
                onError(DeviceError.Timeout);
            }
            catch (Exception e) when (e.InnerException is WebException)
            {
                onError(DeviceError.NotInLocalNetwork);
            }
            catch (Exception)
            {
                onError(DeviceError.CommunicationFailure);
            }
        }
    }
}
