/*
 * Simulates device communication over a fixed array of devices instead of a network. The
 * constructor registers each device with the status faker and relays the discoverer's
 * DevicesReceived event as AvailableDevicesRetrieved. Connecting waits one second, then looks a
 * device up by IP address. Listing available devices drops those whose serial number already
 * exists in the repository. Updating gives each known device the family of its matching fixed
 * entry and asks the faker for its next status, while unknown IP addresses come back as
 * NotConnected copies.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    internal class FakeDeviceCommunicationService : IDeviceCommunicationService
    {
        private readonly Device[] _availableDevices;
        private readonly IDeviceStatusFaker _deviceStatusFaker;
        private readonly IDeviceRepository _deviceRepository;

        public FakeDeviceCommunicationService(Device[] availableDevices, IDeviceStatusFaker deviceStatusFaker, IDeviceDiscoverer deviceDiscoverer, IDeviceRepository deviceRepository)
        {
            _availableDevices = availableDevices;
            _deviceStatusFaker = deviceStatusFaker;
            _deviceRepository = deviceRepository;

            deviceDiscoverer.DevicesReceived += OnDeviceDiscovererOnDevicesReceived;
            RegisterDevices();
        }

        public event Action AvailableDevicesRetrieved;

        public event Action DeviceDiscoveryFailed;

        /// <summary>
        /// Delegates to the overload without a token, so the token has no effect on the delay or
        /// lookup.
        /// </summary>
        public Task<Device> ConnectDeviceAsync(string ipAddress, CancellationToken cancellationToken)
        {
            return ConnectDeviceAsync(ipAddress);
        }

        public Task<Device[]> GetAvailableDevicesAsync()
        {
            return RetrieveAvailableDevices();
        }

        /// <summary>
        /// The one-second delay runs inside Task.Run. If no device matches the IP address, the
        /// exception from ConnectDevice surfaces through the awaited task.
        /// </summary>
        public async Task<Device> ConnectDeviceAsync(string ipAddress)
        {
            return await Task.Run(async () =>
            {
                await Task.Delay(1000);
                return ConnectDevice(ipAddress);
            });
        }

        public async Task<Device[]> UpdateDevicesInfoAsync(params Device[] devices)
        {
            return await Task.Run(() =>
            {
                return UpdateDeviceStatus(devices);
            });
        }

        private Device ConnectDevice(string ipAddress)
        {
            // Matching is exact string equality on IpAddress, and the first match wins if several
            // devices share an address.
            var device = _availableDevices.FirstOrDefault(d => d.IpAddress == ipAddress);

            if (device != null)
            {
                return device.Copy();
            }

            // A plain Exception with no message signals an unknown IP address.
            throw new Exception();
        }

        private void OnDeviceDiscovererOnDevicesReceived()
        {
            AvailableDevicesRetrieved?.Invoke();
        }

        private void RegisterDevices()
        {
            foreach (var device in _availableDevices)
            {
                _deviceStatusFaker.RegisterDevice(device);
            }
        }

        private async Task<Device[]> RetrieveAvailableDevices()
        {
            var devicesInDb = await _deviceRepository.GetAllDevicesAsync();
            // This query is lazy and is evaluated again for each Contains call below. For example,
            // with serial A in the database and fixed devices A and B, only a copy of B is
            // returned.
            var serialNumbers =  devicesInDb.Select(d => d.SerialNumber);

            return _availableDevices.Where(d => !serialNumbers.Contains(d.SerialNumber)).Select(d => d.Copy()).ToArray();
        }

        private Device[] UpdateDeviceStatus(Device[] devices)
        {
            var result = new System.Collections.Generic.List<Device>();

            foreach (var device in devices)
            {
                // Each input device yields exactly one entry, so the result keeps the input order
                // and length.
                UpdateDeviceStatus(device, updatedDevice => result.Add(updatedDevice));
            }

            return result.ToArray();
        }

        private void UpdateDeviceStatus(Device device, Action<Device> onUpdatedDevice)
        {
            if (_availableDevices.Any(d => d.IpAddress == device.IpAddress))
            {
                // The caller's device object is changed here: its DeviceFamily is overwritten from
                // the first fixed device with the same IP address before it reaches the faker.
                device.DeviceFamily = _availableDevices.First(d => d.IpAddress == device.IpAddress).DeviceFamily;
                var newDevice = _deviceStatusFaker.UpdateDevice(device);
                onUpdatedDevice(newDevice);
            }
            else
            {
                onUpdatedDevice(CreateNotConnectedDevice(device));
            }
        }

        /// <summary>
        /// The NotConnected state is set on the copy, so the caller's object keeps its state.
        /// </summary>
        private Device CreateNotConnectedDevice(Device device)
        {
            var newDevice = device.Copy();
            newDevice.State = DeviceState.NotConnected;
            return newDevice;
        }
    }
}
