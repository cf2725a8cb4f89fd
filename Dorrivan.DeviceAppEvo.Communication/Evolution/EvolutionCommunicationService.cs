/*
 * Tracks devices that the discoverer has found but the device repository does not yet hold, and
 * queries devices over HTTP through device info requests. The constructor subscribes to both
 * discoverer events. Each event rebuilds the _availableDevices snapshot by querying every new
 * discovered device, then raises the matching event of this service. GetAvailableDevicesAsync
 * filters that snapshot against the repository again, so a device saved after the snapshot drops
 * out. UpdateDevicesInfoAsync returns a copy marked ConnectionLost for each device whose request
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution
{
    internal class EvolutionCommunicationService : IDeviceCommunicationService
    {
        private readonly IDeviceDiscoverer _deviceDiscoverer;
        private readonly IDeviceRepository _deviceRepository;
        private readonly ITimestampProvider _timestampProvider;
        private readonly IDeviceInfoRequestFactory _deviceInfoRequestFactory;
        /// <summary>
        /// Starts empty, so GetAvailableDevicesAsync returns no devices until the first discoverer
        /// event has been handled.
        /// </summary>
        private Device[] _availableDevices = new Device[0];

        public EvolutionCommunicationService(
            IDeviceInfoRequestFactory deviceInfoRequestFactory,
            IDeviceDiscoverer deviceDiscoverer,
            IDeviceRepository deviceRepository,
            ITimestampProvider timestampProvider)
        {
            _deviceInfoRequestFactory = deviceInfoRequestFactory;
            _deviceDiscoverer = deviceDiscoverer;
            _deviceRepository = deviceRepository;
            _timestampProvider = timestampProvider;

            _deviceDiscoverer.DevicesReceived += OnDevicesReceived;
            _deviceDiscoverer.DiscoveryFailed += OnDiscoveryFailed;
        }

        public event Action AvailableDevicesRetrieved;

        public event Action DeviceDiscoveryFailed;

        public async Task<Device[]> GetAvailableDevicesAsync()
        {
            var devicesInRepository = await _deviceRepository.GetAllDevicesAsync();
            return GetNewDiscoveredDevices(_availableDevices, devicesInRepository).ToArray();
        }

        public async Task<Device> ConnectDeviceAsync(string ipAddress)
        {
            var deviceInfo = await ReceiveDeviceDataAsync(ipAddress);
            // The address used for the request overwrites whatever IpAddress the parsed data held.
            deviceInfo.IpAddress = ipAddress;
            return deviceInfo;
        }

        public async Task<Device> ConnectDeviceAsync(string ipAddress, CancellationToken cancellationToken)
        {
            var deviceInfo = await ReceiveDeviceDataAsync(ipAddress, cancellationToken);
            deviceInfo.IpAddress = ipAddress;
            return deviceInfo;
        }

        public async Task<Device[]> RetrieveAvailableDevicesAsync()
        {
            var result = new List<Device>();

            var discoveredDevices = _deviceDiscoverer.GetDiscoveredDevices();
            var devicesInRepository = await _deviceRepository.GetAllDevicesAsync();

            var newDiscoveredDevices = GetNewDiscoveredDevices(discoveredDevices, devicesInRepository);

            // Devices are queried one after another. Each request can wait up to its 20-second
            // timeout, so three unreachable devices can delay the result by about a minute.
            // Unreachable devices are left out instead of failing the call.
            foreach (var newDiscoveredDevice in newDiscoveredDevices)
            {
                var queriedDevice = await ConnectDeviceOrNullAsync(newDiscoveredDevice.IpAddress);
                if (queriedDevice != null)
                {
                    queriedDevice.CopyPersistentPropertiesFrom(newDiscoveredDevice);
                    result.Add(queriedDevice);
                }
            }

            return result.ToArray();
        }

        public async Task<Device[]> UpdateDevicesInfoAsync(params Device[] devices)
        {
            var result = new List<Device>();

            // Also sequential: the result has one entry per input device, in the same order,
            // including failed ones.
            foreach (var device in devices)
            {
                var updatedDevice = await GetUpdatedDeviceFor(device);
                result.Add(updatedDevice);
            }

            return result.ToArray();
        }

        private async Task<Device> ReceiveDeviceDataAsync(string ipAddress)
        {
            var request = _deviceInfoRequestFactory.CreateRequest(ipAddress);
            var newDevice = await request.SendRequestAsync();
            newDevice.Timestamp = _timestampProvider.GetTimestamp();
            return newDevice;
        }

        private async Task<Device> ReceiveDeviceDataAsync(string ipAddress, CancellationToken cancellationToken)
        {
            var request = _deviceInfoRequestFactory.CreateRequest(ipAddress);
            var newDevice = await request.SendRequestAsync(cancellationToken);
            newDevice.Timestamp = _timestampProvider.GetTimestamp();
            return newDevice;
        }

        /// <summary>
        /// Any exception yields null, and RetrieveAvailableDevicesAsync skips null results.
        /// </summary>
        private async Task<Device> ConnectDeviceOrNullAsync(string ipAddress)
        {
            Device device = null;
            try
            {
                device = await ConnectDeviceAsync(ipAddress);
            }
            catch (DeviceInfoRequestException)
            {
            }
            catch (Exception)
            {
            }

            return device;
        }

        private async Task<Device> GetUpdatedDeviceFor(Device device)
        {
            // Only DeviceInfoRequestException is caught below. An exception from the factory or
            // the timestamp provider propagates and ends the whole UpdateDevicesInfoAsync call.
            try
            {
                var updatedDevice = await ReceiveDeviceDataAsync(device.IpAddress);
                updatedDevice.CopyPersistentPropertiesFrom(device);
                return updatedDevice;
            }
            catch (DeviceInfoRequestException)
            {
                var updatedDevice = device.Copy();
                updatedDevice.Timestamp = _timestampProvider.GetTimestamp();
                updatedDevice.State = DeviceState.ConnectionLost;
                return updatedDevice;
            }
        }

        /// <summary>
        /// The snapshot is replaced before the event fires, so subscribers that call
        /// GetAvailableDevicesAsync in their handler see the new devices.
        /// </summary>
        private async void OnDevicesReceived()
        {
            _availableDevices = await RetrieveAvailableDevicesAsync();
            AvailableDevicesRetrieved?.Invoke();
        }

        /// <summary>
        /// A failed discovery still rebuilds the snapshot from whatever the discoverer currently
        /// reports before raising DeviceDiscoveryFailed.
        /// </summary>
        private async void OnDiscoveryFailed()
        {
            _availableDevices = await RetrieveAvailableDevicesAsync();
            DeviceDiscoveryFailed?.Invoke();
        }

        /// <summary>
        /// Lazy: the filter runs only when the sequence is enumerated.
        /// </summary>
        private IEnumerable<Device> GetNewDiscoveredDevices(Device[] discoveredDevices, Device[] devicesInRepository)
        {
            foreach (var discoveredDevice in discoveredDevices)
            {
                if (!IsDeviceInRepository(discoveredDevice, devicesInRepository))
                {
                    yield return discoveredDevice;
                }
            }
        }

        private bool IsDeviceInRepository(Device discoveredDevice, Device[] devicesInRepository)
        {
            // Devices match by exact serial number only. A discovered device whose serial equals a
            // stored one counts as known even if its IP address has changed.
            return devicesInRepository.Any(x => x.SerialNumber == discoveredDevice.SerialNumber);
        }
    }
}
