/*
 * Connects a device from a typed address or from a scanned QR code, and reports either the
 * connected device or a DeviceError to the view model. A QR code is parsed first, and its IP
 * address then follows the same path as a typed one. The connection runs on the thread pool under
 * a Polly retry policy and then gets its designation from the designator provider. The whole task
 * is handed to the exception handler along with the success and error callbacks. CancelRequest
 * cancels through the same token provider that supplies the running connection's token.
 */
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Communication;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.QrScan.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Communication.Evolution;
using Dorrivan.Libs.App.Threading.Contracts;
using Polly;

namespace Dorrivan.DeviceAppEvo
{
    internal partial class ConnectDeviceIntegrations : Integration<IConnectDeviceViewModel>
    {
        private readonly IConnectDeviceExceptionHandler _connectDeviceExceptionHandler;
        private readonly IDeviceCommunicationService _deviceCommunicationService;
        private readonly IDeviceDesignatorProvider _deviceDesignatorProvider;
        private readonly ICancellationTokenProvider _cancellationTokenProvider;
        private readonly IScannedDeviceInformationParser _deviceInformationParser;
        

        public ConnectDeviceIntegrations(IDeviceCommunicationService deviceCommunicationService,
            IConnectDeviceExceptionHandler connectDeviceExceptionHandler,
            IDeviceDesignatorProvider deviceDesignatorProvider,
            ICancellationTokenProvider cancellationTokenProvider,
            IScannedDeviceInformationParser deviceInformationParser)
        {
            _deviceCommunicationService = deviceCommunicationService;
            _connectDeviceExceptionHandler = connectDeviceExceptionHandler;
            _deviceDesignatorProvider = deviceDesignatorProvider;
            _cancellationTokenProvider = cancellationTokenProvider;
            _deviceInformationParser = deviceInformationParser;
        }

        protected override void SubscribeEvents(IConnectDeviceViewModel viewModel)
        {
            viewModel.ConnectDevice += OnConnectDevice;
            viewModel.CancelRequest += OnCancelRequest;
            viewModel.QrCodeScanned += OnQrCodeScanned;
        }

        protected override void UnsubscribeEvents(IConnectDeviceViewModel viewModel)
        {
            viewModel.ConnectDevice -= OnConnectDevice;
            viewModel.CancelRequest -= OnCancelRequest;
            viewModel.QrCodeScanned -= OnQrCodeScanned;
        }

        private void OnConnectDevice(string address)
        {
            ConnectDevice(address, device => ViewModel?.OnDeviceConnectedSuccessfully(device), error => ViewModel?.OnDeviceError(error));
        }

        private void OnQrCodeScanned(string scannedCode)
        {
            HandleScannedQrCode(scannedCode, device => ViewModel?.OnDeviceConnectedSuccessfully(device), error => ViewModel?.OnDeviceError(error));
        }

        private void OnCancelRequest()
        {
            _cancellationTokenProvider.Cancel();
        }

        private void ConnectDevice(string address, System.Action<Core.Device> onConnectedSuccessfully,
            System.Action<DeviceError> onError)
        {
            // The task is not awaited here; its result and any failure reach the callbacks only
            // through the exception handler.
            _connectDeviceExceptionHandler.HandleConnectionExceptionAsync(
                Task.Run(
                    async () =>
                    {
                        // The token is taken inside the task, when the connection actually starts.
                        CancellationToken cancellationToken = _cancellationTokenProvider.GetUncancelledToken();
                        // A retry count of 4 allows up to five connection attempts in all.
                        Core.Device device = await ConnectWithRetry(address, 4, cancellationToken);
                        return await GetWithDefaultDesignation(device);
                    }), onConnectedSuccessfully, onError);
        }

        private Task<Core.Device> ConnectWithRetry(string address, int retryCount, CancellationToken cancellationToken)
        {
            // Only DeviceInfoRequestException causes a retry, and retries come with no delay; any
            // other exception fails at once. For example, if attempts one to four throw
            // DeviceInfoRequestException and the fifth succeeds, the device is returned. If the
            // fifth also throws, the exception propagates. The token reaches each
            // ConnectDeviceAsync call as ct.
            return Policy.Handle<DeviceInfoRequestException>().WaitAndRetryAsync(retryCount, _ => System.TimeSpan.Zero)
                .ExecuteAsync(ct => _deviceCommunicationService.ConnectDeviceAsync(address, ct), cancellationToken);
        }

        private async Task<Core.Device> GetWithDefaultDesignation(Core.Device device)
        {
            // Overwrites any designation the device already had with the one looked up by type
            // shorthand and serial number.
            device.Designation =
                await _deviceDesignatorProvider.GetDesignatorAsync(device.TypeShorthand, device.SerialNumber);
            return device;
        }

        private void HandleScannedQrCode(string scannedCode, System.Action<Core.Device> onSuccess,
            System.Action<DeviceError> onError)
        {
            ParseScannedDeviceInformation(scannedCode,
                deviceInformation => ConnectDevice(deviceInformation.IpAddress, onSuccess, onError),
                () => onError.Invoke(DeviceError.InvalidQrCode));
        }

        private void ParseScannedDeviceInformation(string scannedCode,
            System.Action<ScannedDeviceInformation> onParsed, System.Action onError)
        {
            if (_deviceInformationParser.TryParse(scannedCode, out var deviceInformation))
            {
                onParsed.Invoke(deviceInformation);
            }
            else
            {
                onError.Invoke();
            }
        }
    }
}
