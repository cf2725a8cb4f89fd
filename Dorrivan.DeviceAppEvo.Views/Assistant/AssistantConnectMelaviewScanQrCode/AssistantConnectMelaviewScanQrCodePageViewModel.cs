/*
 * A scan closes a gate under a lock and is then handed on through the base class's
 * IpAddressesScanned event. The connecting code answers through the base callbacks, and only the
 * failure and cancel overrides open the gate again. After a successful connection the gate stays
 * closed, because the base navigates away. This step has only a Previous button; Next stays
 * hidden.
 */
using Acr.UserDialogs;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantConnectMelaviewScanQrCode
{
    /// <summary>
    /// Hands a scanned MELAview QR code to the connecting code; further scans are ignored until
    /// the attempt failed or was cancelled.
    /// </summary>
    public class AssistantConnectMelaviewScanQrCodePageViewModel : AssistantConnectMelaviewViewModelBase, IAssistantViewModel
    {
        /// <summary>
        /// Makes the check and the clearing of _enableScanning one step, so two scans arriving
        /// together cannot both get through.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Starts true so the first scan is accepted; OnScanned clears it and only the two
        /// overrides below set it again.
        /// </summary>
        private bool _enableScanning = true;

        public AssistantConnectMelaviewScanQrCodePageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs, IAssistantPageProvider assistantPageProvider)
            : base(navigationService, stringLocalizer, userDialogs, assistantPageProvider)
        {
        }

        public Command ScannedCommand { get; private set; }
        public string Description => this["AssistantScanQrCodePage_Description"];
        public bool IsNextVisible => false;
        public bool IsPreviousVisible => true;
        public string NextCaption => string.Empty;
        public Command NextCommand { get; private set; }
        public string PreviousCaption => this["Assistant_Previous"];
        public Command PreviousCommand { get; private set; }
        public string MainTitle => this["AssistantConnectMelaview_MainTitle"];
        public string Title => this["AssistantConnectMelaview_Title"];

        public override void OnMelaviewConnectionFailed(string errorKey)
        {
            base.OnMelaviewConnectionFailed(errorKey);
            // The base class first closes the loading dialog and shows the error; reopening the
            // gate then lets the user scan another code.
            _enableScanning = true;
        }

        public override void OnMelaviewConnectionAttemptCanceled()
        {
            base.OnMelaviewConnectionAttemptCanceled();
            _enableScanning = true;
        }

        protected override void InitializeCommands()
        {
            // Next is never shown (IsNextVisible is false), so its command does nothing.
            NextCommand = new Command(() => { });
            PreviousCommand = new Command(OnPrevious);
            ScannedCommand = new Command<string>(OnScanned);
        }

        private void OnScanned(string scannedText)
        {
            lock (_lock)
            {
                if (!_enableScanning)
                {
                    return;
                }

                _enableScanning = false;
            }

            // The event is raised after the lock is released, so the connecting code's work does
            // not run while the lock is held.
            InvokeIpAddressesScanned(scannedText);
        }
    }
}
