/*
 * Finds a MELAview that the seal-check archiver can reach, from a typed IP address or from a QR
 * code that may list several addresses. The candidate addresses go into a queue and are tried one
 * at a time through the archiver's connection check. A failure moves on to the next address,
 * success saves the address through the IP address provider, and an empty queue reports failure. A
 * flag guarded by a lock keeps repeated QR scans from starting overlapping attempts. The flag is
 * cleared when an attempt fails, is canceled, or the code cannot be parsed. Cancel goes through
 * the shared token provider.
 */
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Dorrivan.Libs.App.Threading.Contracts;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Prism.Services;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.DeviceAppEvo.QrScan.Contracts;

namespace Dorrivan.DeviceAppEvo
{
    internal partial class ConnectMelaviewIntegration : Integration<IConnectMelaviewViewModel>
    {
        private readonly IMelaviewIpAddressProvider _melaviewIpAddressProvider;
        private readonly ISealCheckArchiver _sealCheckArchiver;
        private readonly IDeviceService _deviceService;
        private readonly ICancellationTokenProvider _cancellationTokenProvider;
        private readonly IScannedMelaviewInformationParser _scannedMelaviewInformationParser;
        private readonly IpAddressValidator _ipAddressValidator = new IpAddressValidator();
        /// <summary>
        /// Addresses still to try in the current attempt. Each new attempt replaces the queue
        /// rather than adding to it.
        /// </summary>
        private Queue<IPAddress> _ipAddressQueue;
        private readonly object _lock = new object();
        /// <summary>
        /// True while a scanned-code attempt is running. It is checked and set under _lock, so only
        /// the first of several quick scans goes ahead.
        /// </summary>
        private bool _processingQrCode;

        public ConnectMelaviewIntegration(IMelaviewIpAddressProvider melaviewIpAddressProvider,
            ISealCheckArchiver sealCheckArchiver, 
            IScannedMelaviewInformationParser scannedMelaviewInformationParser,
            IDeviceService deviceService,
            ICancellationTokenProvider cancellationTokenProvider)
        {
            _melaviewIpAddressProvider = melaviewIpAddressProvider;
            _sealCheckArchiver = sealCheckArchiver;
            _scannedMelaviewInformationParser = scannedMelaviewInformationParser;
            _deviceService = deviceService;
            _cancellationTokenProvider = cancellationTokenProvider;
        }

        protected override void SubscribeEvents(IConnectMelaviewViewModel viewModel)
        {
            viewModel.IpAddressEntered += OnIpAddressEntered;
            viewModel.IpAddressesScanned += OnIpAddressScanned;
            viewModel.CancelConnectionAttempt += OnCancelConnectionAttempt;
        }

        protected override void UnsubscribeEvents(IConnectMelaviewViewModel viewModel)
        {
            viewModel.IpAddressEntered -= OnIpAddressEntered;
            viewModel.IpAddressesScanned -= OnIpAddressScanned;
            viewModel.CancelConnectionAttempt -= OnCancelConnectionAttempt;
        }

        private void OnIpAddressEntered(string ipAddressEntered)
        {
            ViewModel.OnMelaviewConnectionAttemptStarted();

            // Both the custom validator and IPAddress.TryParse must accept the text; otherwise the
            // attempt fails without connecting.
            if (_ipAddressValidator.IsValidIpAddress(ipAddressEntered)
                && IPAddress.TryParse(ipAddressEntered, out var ipAddress))
            {
                SaveIpAddressInQueue(ipAddress);
                TryConnect();
                return;
            }

            ViewModel.OnMelaviewConnectionFailed(AppResources.DeviceValidationError_InvalidIpAddress);
        }

        private void OnIpAddressScanned(string scannedText)
        {
            lock (_lock)
            {
                // A scan that arrives while another is being handled is dropped without any call
                // to the view model.
                if (_processingQrCode)
                {
                    return;
                }

                _processingQrCode = true;
            }

            ViewModel.OnMelaviewConnectionAttemptStarted();

            if (_scannedMelaviewInformationParser.TryParseMelaviewIpAddresses(scannedText,
                out List<IPAddress> melaviewIpAddresses))
            {
                SaveIpAddressesInQueue(melaviewIpAddresses);
                TryConnect();
                return;
            }

            ViewModel.OnMelaviewConnectionFailed(AppResources.ConnectMelaviewError_InvalidQrCode);
            _processingQrCode = false;
        }

        private void OnCancelConnectionAttempt()
        {
            _cancellationTokenProvider.Cancel();
        }

        private void SaveIpAddressInQueue(IPAddress ipAddress)
        {
            // A typed address replaces the queue with a single entry, so there is no other address
            // to fall back on.
            _ipAddressQueue = new Queue<IPAddress>(new[] { ipAddress });
        }

        private void SaveIpAddressesInQueue(IEnumerable<IPAddress> ipAddresses)
        {
            _ipAddressQueue = new Queue<IPAddress>(ipAddresses);
        }

        private void TryConnect()
        {
            // Dequeue throws on an empty queue. This is reached only right after the queue is
            // filled, or after IpAddressesAvailable has confirmed an entry remains.
            var ipAddress = _ipAddressQueue.Dequeue();
            // Each address gets a new token. The success callback ignores its argument and saves
            // the address that was just tried.
            _sealCheckArchiver.CheckMelaviewConnectionAsync(ipAddress, _ =>
                    {
                        OnConnectionSuccessful(ipAddress);
                        return Task.CompletedTask;
                    },
                    OnConnectionFailed,
                    OnConnectionAttemptCanceled,
                    _cancellationTokenProvider.GetUncancelledToken());
        }

        /// <summary>
        /// The address that answered is kept for archiving; the view model hears of it on the main thread.
        /// </summary>
        private void OnConnectionSuccessful(IPAddress ipAddress)
        {
            _melaviewIpAddressProvider.SaveMelaviewIpAddress(ipAddress);
            _deviceService.BeginInvokeOnMainThread(() => ViewModel?.OnMelaviewConnectionSuccessful());
        }

        private void OnConnectionAttemptCanceled()
        {
            _processingQrCode = false;
            // Canceling ends the whole attempt, and any addresses left in the queue are not tried.
            ViewModel.OnMelaviewConnectionAttemptCanceled();
        }

        private void OnConnectionFailed()
        {
            // Example: a code lists three addresses. If the first fails, the second is tried, then
            // the third. Once the third fails and the queue is empty, the error is posted to the
            // main thread and the flag is cleared.
            if (!IpAddressesAvailable())
            {
                _deviceService.BeginInvokeOnMainThread(() =>
                {
                    ViewModel.OnMelaviewConnectionFailed(AppResources.ConnectMelaviewError_Ip);
                });
                
                _processingQrCode = false;
                return;
            }

            TryConnect();
        }

        private bool IpAddressesAvailable() => _ipAddressQueue.Count > 0;
    }
}
