using System;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Contracts
{
    /// <summary>
    /// Finds the devices in the local network, once or cyclically.
    /// </summary>
    public interface IDeviceDiscoverer
    {
        event Action DevicesReceived;

        event Action DiscoveryFailed;

        void StartCyclicDeviceDiscovery();

        void StopCyclicDeviceDiscovery();

        void StartDeviceDiscovery();

        Device[] GetDiscoveredDevices();
    }
}
