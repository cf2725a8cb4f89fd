/*
 * Drives the QR code step of the assistant. Scanning is turned on when the page is navigated to.
 * OnScanned claims the scan under a lock, shows a loading dialog the user can cancel and passes
 * the text on through QrCodeScanned. The result comes back through OnDeviceConnectedSuccessfully,
 * which navigates to the save page with a device view model, or through OnDeviceError, which
 * closes the dialog, turns scanning back on and shows a localized error. Cancelling sets a flag
 * that blanks the next error and raises CancelRequest.
 */
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Dorrivan.DeviceAppEvo.Views.DeviceAdd;
using Dorrivan.DeviceAppEvo.MVVM;

using Prism.Navigation;

using Dorrivan.Libs.App.Globalization.Contracts;

using System;

using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantScanQrCode
{
    public class AssistantScanQrCodePageViewModel : ViewModelBase, IAssistantViewModel, IConnectDeviceViewModel
    {
        #region Events

        public event Action<string> QrCodeScanned;
        public event Action<string> ConnectDevice;
        public event Action CancelRequest;

        #endregion


        #region Fields

        /// <summary>
        /// The lock makes the check-and-clear of _enableScanning atomic, so only one of several
        /// fast scan callbacks gets through.
        /// </summary>
        private readonly object _lock = new object();
        private readonly DeviceToAddViewModelFactory _deviceViewModelFactory;
        private string _errorMessage;
        private bool _enableScanning;
        private IProgressDialog _loadingDialog;
        /// <summary>
        /// Set by Cancel and reset on each new scan. While it is true, OnDeviceError shows an empty
        /// message instead of the localized error.
        /// </summary>
        private bool _lastRequestWasCancelled;

        #endregion

        #region Constructors

        public AssistantScanQrCodePageViewModel(
                INavigationService navigationService,
                IStringLocalizer stringLocalizer,
                DeviceToAddViewModelFactory deviceViewModelFactory,
                IUserDialogs userDialogs)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _deviceViewModelFactory = deviceViewModelFactory;

            NavigatedTo += OnNavigatedTo;
        }

        #endregion


        #region Public Properties

        public string Description { get => this["AssistantScanQrCodePage_Description"]; }

        public string ErrorMessage { get => _errorMessage; set => SetProperty(ref _errorMessage, value); }

        #region Navigation

        public bool IsNextVisible => false;
        public bool IsPreviousVisible => true;
        public string NextCaption => string.Empty;
        public Command NextCommand { get; private set; }

        public string PreviousCaption { get => this["Assistant_Previous"]; }
        public Command PreviousCommand { get; private set; }

        #endregion

        public Command ScannedCommand { get; private set; }

        public string MainTitle { get => this["Assistant_Title"]; }

        public string Title { get => this["AssistantScanQrCodePage_Title"]; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The method is async void, so a failure in the factory or in navigation is caught here
        /// and sent to OnDeviceError as DeviceNotRecognized. That closes the dialog and turns
        /// scanning back on. On success the dialog is closed only after navigation has finished.
        /// </summary>
        public async void OnDeviceConnectedSuccessfully(Device device)
        {
            try
            {
                var parameters = BuildNavigationParameters(_deviceViewModelFactory.CreateFromDevice(device));

                await NavigateAsync("../AssistantSaveDevicePage", parameters);

                _loadingDialog?.Dispose();
            }
            catch (Exception)
            {
                OnDeviceError(DeviceError.DeviceNotRecognized);
            }
        }

        public void OnDeviceError(DeviceError error)
        {
            _loadingDialog?.Dispose();

            _enableScanning = true;
            // The resource key is built from the enum name. For example, DeviceNotRecognized looks
            // up "DeviceError_DeviceNotRecognized".
            ErrorMessage = _lastRequestWasCancelled ? string.Empty : this[$"DeviceError_{error}"];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Bound through ScannedCommand and called for each text the scanner reports.
        /// </summary>
        internal void OnScanned(string scannedText)
        {
            lock (_lock)
            {
                // Scans are dropped while a request is pending or before the first navigation to
                // the page. Only OnDeviceError and OnNavigatedTo set the flag back to true.
                if (_enableScanning == false)
                    return;

                _enableScanning = false;
            }

            ErrorMessage = string.Empty;
            _lastRequestWasCancelled = false;

            // The dialog is kept in a field so that both outcome methods can dispose it. Its
            // cancel button calls Cancel.
            _loadingDialog = UserDialogs.Loading(title: null, onCancel: Cancel, cancelText: this["Cancel"], maskType: MaskType.Black);
            // Passes the raw scanned text to whoever subscribes. Nothing here parses or checks it.
            QrCodeScanned?.Invoke(scannedText);
        }

        protected override void InitializeCommands()
        {
            // Next is hidden on this page, so its command does nothing.
            NextCommand = new Command(() => { });
            PreviousCommand = new Command(OnPrevious);
            ScannedCommand = new Command<string>(OnScanned);
        }

        private static INavigationParameters BuildNavigationParameters(DeviceToAddViewModel deviceToAddViewModel)
        {
            var parameters = new NavigationParameters
            {
                { "device", deviceToAddViewModel }
            };
            return parameters;
        }

        /// <summary>
        /// Runs on every navigation to the page, so scanning is turned on again when the user comes
        /// back.
        /// </summary>
        private void OnNavigatedTo(INavigationParameters parameters)
        {
            _enableScanning = true;
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }

        private void Cancel()
        {
            // The flag is set before the event is raised, so an error that follows from the
            // cancelled request shows as blank.
            _lastRequestWasCancelled = true;
            InvokeCancelRequest();
        }

        private void InvokeCancelRequest()
        {
            CancelRequest?.Invoke();
        }

        #endregion
    }
}
