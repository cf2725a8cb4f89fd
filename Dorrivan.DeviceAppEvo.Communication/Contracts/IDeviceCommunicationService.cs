using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Contracts
{
    /// <summary>
    /// Talks to the devices: lists the ones found and not yet stored, connects one by address and
    /// fetches the current status of stored ones.
    /// </summary>
    public interface IDeviceCommunicationService
    {
        /// <summary>
        /// Raised when a discovery has refreshed the list of available devices.
        /// </summary>
        event Action AvailableDevicesRetrieved;

        event Action DeviceDiscoveryFailed;

        /// <summary>
        /// The devices found that are not stored yet.
        /// </summary>
        Task<Device[]> GetAvailableDevicesAsync();

        Task<Device> ConnectDeviceAsync(string ipAddress);

        Task<Device> ConnectDeviceAsync(string ipAddress, CancellationToken cancellationToken);

        /// <summary>
        /// One updated copy per device, in the same order.
        /// </summary>
        Task<Device[]> UpdateDevicesInfoAsync(params Device[] devices);
    }
}
