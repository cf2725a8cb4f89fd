/*
 * Decides whether the internet is reachable by opening a TCP connection within ten seconds, either
 * to a fixed probe endpoint or to a resolved host. Every check goes through CanConnectAsync, which
 * turns timeouts, cancellation and socket errors into false. CheckConnection is the synchronous
 * entry point: it blocks on the probe and uses _isChecking to report overlapping calls instead of
 * starting a second probe.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.SystemServices
{
    public class InternetConnectionChecker : IInternetConnectionChecker
    {
        private readonly IPEndPoint _probeEndPoint;
        /// <summary>
        /// Set only while a CheckConnection call runs; the async methods neither read nor set it.
        /// </summary>
        private bool _isChecking;

        /// <summary>
        /// The internet counts as reachable when a TCP connection to this address and port opens;
        /// by default that is a public DNS server.
        /// </summary>
        public InternetConnectionChecker(string probeAddress = "8.8.8.8", int probePort = 53)
        {
            // IPAddress.Parse accepts only a literal address, so passing a host name throws a
            // FormatException here.
            _probeEndPoint = new IPEndPoint(IPAddress.Parse(probeAddress), probePort);
        }

        public void CheckConnection(Action<bool> onChecked, Action onIsStillChecking)
        {
            // A call made while another CheckConnection is still blocked gets onIsStillChecking
            // and no result.
            if (_isChecking)
            {
                onIsStillChecking.Invoke();
                return;
            }
            
            try
            {
                _isChecking = true;
                var isConnected = IsConnectedAsync().Result;
                onChecked.Invoke(isConnected);
            }
            finally
            {
                // Reset in finally, so an exception from the probe or from onChecked does not
                // leave later calls reporting that a check is still running.
                _isChecking = false;
            }
        }

        public async Task<bool> IsReachableAsync(string hostToCheck, int portToCheck)
        {
            try
            {
                // Takes the first IPv4 address from the lookup because the probe socket is IPv4
                // only; a lookup SocketException, such as an unknown host, returns false.
                return await CanConnectAsync(
                        new IPEndPoint(
                            (await Dns.GetHostAddressesAsync(hostToCheck)).First(address =>
                                address.AddressFamily == AddressFamily.InterNetwork), portToCheck))
                    .ConfigureAwait(false);
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public async Task<bool> IsConnectedAsync()
        {
            // Reachability is judged by a TCP connect to the probe address, not by any DNS query.
            return await CanConnectAsync(_probeEndPoint)
                .ConfigureAwait(false);
        }

        public async Task<bool> IsConnectedAsync(CancellationToken cancellationToken)
        {
            return await CanConnectAsync(_probeEndPoint, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task<bool> IsNotConnectedAsync()
        {
            var isConnected = await IsConnectedAsync();
            return !isConnected;
        }

        private static async Task<bool> CanConnectAsync(EndPoint remoteEndPoint,
            CancellationToken? cancellationToken = null)
        {
            try
            {
                const int connectTimeoutInMilliseconds = 10000;
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                var connectAsyncTask = socket.ConnectAsync(remoteEndPoint);

                // A cancelled token ends the delay early, so cancellation wins the race and
                // returns false instead of throwing.
                var delayTask = cancellationToken != null
                    ? Task.Delay(connectTimeoutInMilliseconds, cancellationToken.Value)
                    : Task.Delay(connectTimeoutInMilliseconds);

                // A refused connection fails fast and wins the race, and the await below rethrows
                // its SocketException, which is caught as false; a silent host loses to the
                // ten-second delay.
                if (await Task.WhenAny(connectAsyncTask, delayTask)
                        .ConfigureAwait(false) == connectAsyncTask)
                {
                    await connectAsyncTask;
                    socket.Close(200);
                    socket.Dispose();
                    return true;
                }
                else
                {
                    socket.Close(200);
                    socket.Dispose();
                    return false;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
