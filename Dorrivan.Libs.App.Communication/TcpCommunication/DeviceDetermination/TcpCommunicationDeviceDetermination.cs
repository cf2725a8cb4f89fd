/*
 * Asks a remote host for its device list over TCP and reports the answer as an event. The
 * constructor subscribes to the owned TcpCommunication: each answer buffer is deserialized and
 * raised through DevicesReceived, and its finish event is forwarded.
 * ConnectAndRequestDevicesWithWaitAndRetry hands the connection attempt to TcpCommunication
 * together with SendGetDevicesCommand as the action for the connection.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Dorrivan.Libs.App.Communication.Contracts;

namespace Dorrivan.Libs.App.Communication.TcpCommunication.DeviceDetermination
{
    public class TcpCommunicationDeviceDetermination : ITcpCommunicationDeviceDetermination
    {
        private readonly TcpCommunication _tcpCommunication;

        public TcpCommunicationDeviceDetermination(int port = 12345, Action<string> writeStatusLineAction = null)
        {
            _tcpCommunication = new TcpCommunication(port, writeStatusLineAction);
            _tcpCommunication.AnswerReceived += OnAnswerReceived;
            // The lambda reads CommunicationFinished when it fires, so handlers added after
            // construction are still reached.
            _tcpCommunication.CommunicationFinished += () => { CommunicationFinished?.Invoke(); };
        }

        public event Action<DevicesReceivedEventArgs> DevicesReceived;

        public event Action CommunicationFinished;

        public bool ConnectAndRequestDevicesWithWaitAndRetry(IPAddress remoteIpAddress,
            int retryAttempts = 30, int sleepDurationInMs = 1000, int timeoutInMs = 10000)
        {
            // With the defaults this means 30 attempts, 1000 ms between them and a 10000 ms
            // timeout.
            PolicyConfiguration policyConfiguration =
                new PolicyConfiguration(retryAttempts, sleepDurationInMs, timeoutInMs, true);
            return _tcpCommunication.ConnectWithRetry(
                remoteIpAddress,
                SendGetDevicesCommand,
                policyConfiguration);
        }

        /// <summary>
        /// Devices can be null when the decoded root is not a device list. Deserialization
        /// exceptions leave this handler unhandled.
        /// </summary>
        private void OnAnswerReceived(byte[] buffer, IPAddress ipAddress)
        {
            List<Device> devices = DeviceSerializer.DeserializeDevices(buffer);
            DevicesReceived?.Invoke(new DevicesReceivedEventArgs
            {
                Devices = devices,
                IpAddress = ipAddress
            });
        }

        private void SendGetDevicesCommand()
        {
            _tcpCommunication.SendCommand("GetDevices");
        }
    }
}
