/*
 * Keeps one status faker per device, keyed by the device's IP address, and sends each status
 * update to the faker registered for that address. RegisterDevice must run before UpdateDevice for
 * an address, otherwise the update throws.
 */
using System;
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    public class DeviceStatusFaker : IDeviceStatusFaker
    {
        private readonly IStatusFakerFactory _statusFakerFactory;
        private readonly Dictionary<string, IStatusFaker> _statusFakers = new Dictionary<string, IStatusFaker>();

        public DeviceStatusFaker(IStatusFakerFactory statusFakerFactory)
        {
            _statusFakerFactory = statusFakerFactory;
        }

        public void RegisterDevice(Device device)
        {
            // Registering an address a second time keeps the existing faker, and the factory is
            // not called again.
            if (!_statusFakers.ContainsKey(device.IpAddress))
                _statusFakers.Add(device.IpAddress, _statusFakerFactory.CreateStatusFaker(device));
        }

        public Device UpdateDevice(Device device)
        {
            if (_statusFakers.ContainsKey(device.IpAddress))
                return _statusFakers[device.IpAddress].GetNewStatus(device);

            throw new Exception("Device was not registered.");
        }
    }
}
