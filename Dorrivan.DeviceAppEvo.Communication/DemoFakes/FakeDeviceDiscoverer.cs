/*
 * Fakes discovery by raising DevicesReceived, either once or on a one-second timer.
 * GetDiscoveredDevices returns an empty array.
 */
using System;
using System.Threading;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    public class FakeDeviceDiscoverer : IDeviceDiscoverer
    {
        private Timer _timer;

        public event Action DevicesReceived;

        public event Action DiscoveryFailed;

        public void StartCyclicDeviceDiscovery()
        {
            // Disposing any earlier timer first keeps repeated starts from leaving two timers
            // raising the event.
            _timer?.Dispose();
            // The first tick comes after 1000 ms and then every 1000 ms, on thread-pool threads.
            _timer = new Timer(o => DevicesReceived?.Invoke(), null, 1000, 1000);
        }

        public void StopCyclicDeviceDiscovery()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void StartDeviceDiscovery()
        {
            DevicesReceived?.Invoke();
        }

        public Device[] GetDiscoveredDevices()
        {
            return new Device[0];
        }
    }
}
