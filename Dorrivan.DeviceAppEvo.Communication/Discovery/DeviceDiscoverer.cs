/*
 * Finds devices by asking a Melaview host over TCP for its device list. The host address comes
 * from the address stored by the provider, from addresses taken from a scanned code, or from a UDP
 * broadcast answer. StartDeviceDiscovery uses the stored address when the provider returns one and
 * broadcasts otherwise; a broadcast answer leads to the same TCP request. The TCP side reports
 * back through two events. DevicesReceived stores the host address, keeps only devices with
 * supported serial numbers and raises DevicesReceived. CommunicationFinished tries the next
 * scanned address, or falls back to broadcast when no list arrived. The timer repeats the
 * discovery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Events;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Prism.Events;
using Unity;
using CoreDevice = Dorrivan.DeviceAppEvo.Core.Device;
using ContractsDevice = Dorrivan.Libs.App.Communication.Contracts.Device;

namespace Dorrivan.DeviceAppEvo.Communication.Discovery
{
    public class DeviceDiscoverer : IDeviceDiscoverer
    {
        private readonly IDeviceTypeShorthandParser _deviceTypeShorthandParser;
        private readonly IMelaviewIpAddressProvider _melaviewIpAddressProvider;

        private readonly ITcpCommunicationDeviceDetermination _tcpCommunicationDeviceDetermination;
        private readonly IUdpCommunication _udpCommunication;
        private readonly ITimer _timer;
        /// <summary>
        /// Host address loaded from the provider at each StartDeviceDiscovery, or taken from the
        /// source of a received device list.
        /// </summary>
        private IPAddress _melaviewIpAddress;

        /// <summary>
        /// Starts empty, so GetDiscoveredDevices does not return null before the first list. The
        /// array is replaced as a whole on each received list and emptied when a code is scanned.
        /// </summary>
        private CoreDevice[] _discoveredDevices = new CoreDevice[0];
        /// <summary>
        /// Cleared before each TCP request and set when a list arrives; the finish handler uses it
        /// to decide whether to broadcast.
        /// </summary>
        private bool _hasRetrievedDevices;
        /// <summary>
        /// IPv4 addresses from a scanned code that are still to be tried, in order. The field is
        /// set to null once a list is received.
        /// </summary>
        private List<IPAddress> _scannedMelaviewIpAddresses;

        public DeviceDiscoverer(IEventAggregator eventAggregator,
                                IUdpCommunication udpCommunication,
                                ITcpCommunicationDeviceDetermination tcpCommunicationDeviceDetermination,
                                [Dependency("RefreshDevicesTimer")] ITimer timer,
                                IMelaviewIpAddressProvider melaviewIpAddressProvider,
                                IDeviceTypeShorthandParser deviceTypeShorthandParser)
        {
            _udpCommunication = udpCommunication;
            _udpCommunication.NoAnswerReceived += OnNoBroadcastAnswerReceived;

            _tcpCommunicationDeviceDetermination = tcpCommunicationDeviceDetermination;
            _timer = timer;
            // Each tick runs StartDeviceDiscovery, so every cycle chooses again between the stored
            // address and a broadcast.
            _timer.Elapsed += (s, e) => StartDeviceDiscovery();
            _melaviewIpAddressProvider = melaviewIpAddressProvider;
            _deviceTypeShorthandParser = deviceTypeShorthandParser;
            _tcpCommunicationDeviceDetermination.DevicesReceived += OnDevicesReceived;
            _tcpCommunicationDeviceDetermination.CommunicationFinished += OnTcpCommunicationDeviceDeterminationFinished;

            eventAggregator.GetEvent<MelaviewCodeScannedEvent>()
                           .Subscribe(OnMelaviewCodeScanned);
        }

        public void StartCyclicDeviceDiscovery()
        {
            _timer.Start();
        }

        public void StopCyclicDeviceDiscovery()
        {
            _timer.Stop();
        }

        public void StartDeviceDiscovery()
        {
            // HasMelaviewIpAddress reloads the address from the provider, so an address saved by
            // an earlier successful list is used here.
            if (HasMelaviewIpAddress())
                ConnectWithMelaviewAndRequestDevices(_melaviewIpAddress);
            else
                SendBroadcast();
        }

        public CoreDevice[] GetDiscoveredDevices()
        {
            return _discoveredDevices;
        }

        private bool ScannedMelaviewIpAddressesAvailable =>
            _scannedMelaviewIpAddresses != null && _scannedMelaviewIpAddresses.Count > 0;

        private CoreDevice ToCoreDevice(ContractsDevice device)
        {
            return new CoreDevice
            {
                Designation = device.Designation,
                IpAddress = DiscoveryHelper.RemovePortFromIpAddress(device.IpAddress),
                SerialNumber = device.SerialNumber,
                TypeShorthand = _deviceTypeShorthandParser.ParseDeviceTypeFromSerialNumber(device.SerialNumber)
            };
        }

        private bool IsSerialNumberSupported(ContractsDevice device)
        {
            // A serial number counts as supported exactly when the parser does not throw; an
            // exception of any type drops the device.
            try
            {
                _deviceTypeShorthandParser.ParseDeviceTypeFromSerialNumber(device.SerialNumber);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void SendBroadcast()
        {
            _udpCommunication.SendBroadcastAndWaitForAnswer(BroadcastAnswerReceived, 1000, 3, 1000);
        }

        private void OnNoBroadcastAnswerReceived()
        {
            // Raised when the UDP layer reports no answer to the broadcast.
            DiscoveryFailed?.Invoke();
        }

        private void BroadcastAnswerReceived(IPAddress ipAddress, string message)
        {
            ConnectWithMelaviewAndRequestDevices(ipAddress);
        }

        public event Action DevicesReceived;

        public event Action DiscoveryFailed;

        private bool ConnectWithMelaviewAndRequestDevices(IPAddress ipAddress)
        {
            // Cleared before every request, so the finish handler sees true only when this request
            // delivered a list.
            _hasRetrievedDevices = false;
            // The returned flag is what ConnectWithScannedMelaviewIpAddress uses to decide whether
            // to drop the address it tried.
            return _tcpCommunicationDeviceDetermination.ConnectAndRequestDevicesWithWaitAndRetry(ipAddress, 1, 100, 3000);
        }

        private void OnDevicesReceived(DevicesReceivedEventArgs devicesReceivedEventArgs)
        {
            var devices = devicesReceivedEventArgs.Devices;
            // The source of the list becomes the stored host, so the next StartDeviceDiscovery
            // connects directly instead of broadcasting.
            _melaviewIpAddress = devicesReceivedEventArgs.IpAddress;
            SaveMelaviewIpAddress();
            // Discards the scanned addresses that remain, so the finish handler does not go on
            // trying them after a success.
            _scannedMelaviewIpAddresses = null;

            // Devices with rejected serial numbers are left out; for example, three devices with
            // one unparseable serial number yield two.
            _discoveredDevices = devices.Where(IsSerialNumberSupported)
                                        .Select(ToCoreDevice)
                                        .ToArray();
            _hasRetrievedDevices = true;

            DevicesReceived?.Invoke();
        }

        private void OnTcpCommunicationDeviceDeterminationFinished()
        {
            // Pending scanned addresses are tried first; a broadcast follows only when this round
            // produced no list. If a list arrived and no scanned address remains, nothing further
            // happens.
            if (ScannedMelaviewIpAddressesAvailable)
                ConnectWithScannedMelaviewIpAddress();
            else if (!_hasRetrievedDevices)
                SendBroadcast();
        }

        private void OnMelaviewCodeScanned(List<IPAddress> ipAddresses)
        {
            // Clears the earlier result so callers do not see the old host's devices while the
            // scanned addresses are tried.
            _discoveredDevices = new CoreDevice[0];
            // Only IPv4 addresses are kept; if none remain, the connect step below does nothing.
            _scannedMelaviewIpAddresses = ipAddresses.Where(x => x.AddressFamily == AddressFamily.InterNetwork)
                                                     .ToList();
            ConnectWithScannedMelaviewIpAddress();
        }

        private void ConnectWithScannedMelaviewIpAddress()
        {
            // The head address is removed only when the connect call returns true; on false it
            // stays first in the list.
            if (ScannedMelaviewIpAddressesAvailable &&
                ConnectWithMelaviewAndRequestDevices(_scannedMelaviewIpAddresses[0]))
                _scannedMelaviewIpAddresses.RemoveAt(0);
        }

        private void LoadMelaviewIpAddress()
        {
            _melaviewIpAddress = _melaviewIpAddressProvider.LoadMelaviewIpAddress();
        }

        private void SaveMelaviewIpAddress()
        {
            _melaviewIpAddressProvider.SaveMelaviewIpAddress(_melaviewIpAddress);
        }

        private bool HasMelaviewIpAddress()
        {
            // Loading is a side effect: afterwards _melaviewIpAddress holds whatever the provider
            // returned, including null.
            LoadMelaviewIpAddress();
            return _melaviewIpAddress != null;
        }
    }
}
