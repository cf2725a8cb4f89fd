/*
 * Connects to a device over TCP, requests its device list and raises events with the results.
 */
using System;
using System.Net;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    public interface ITcpCommunicationDeviceDetermination
    {
        event Action<DevicesReceivedEventArgs> DevicesReceived;
        event Action CommunicationFinished;
        /// <summary>
        /// By default this allows 30 attempts, 1000 ms between them and a 10000 ms timeout.
        /// </summary>
        bool ConnectAndRequestDevicesWithWaitAndRetry(IPAddress remoteIpAddress, int retryAttempts = 30, int sleepDurationInMs = 1000, int timeoutInMs = 10000);
    }
}
