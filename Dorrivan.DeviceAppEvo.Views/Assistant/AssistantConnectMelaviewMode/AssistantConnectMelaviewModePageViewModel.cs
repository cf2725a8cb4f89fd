using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantConnectMelaviewMode
{
    /// <summary>
    /// The view model of the Assistant Connect Melaview Mode page.
    /// </summary>
    internal class AssistantConnectMelaviewModePageViewModel : ViewModelBase, IAssistantViewModel
    {
        private readonly IPermissionChecker _cameraPermissionChecker;
        private readonly AssistantModeProvider _assistantModeProvider;
        private readonly ISettingsRepository _settingsRepository;

        private bool _showHelpLink;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssistantConnectMelaviewModePageViewModel"/> class. 
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="stringLocalizer">The string localizer.</param>
        /// <param name="cameraPermissionChecker">The camera permission checker.</param>
        /// <param name="assistantModeProvider">The assistant mode provider.</param>
        /// <param name="settingsRepository">The settings repository.</param>
        public AssistantConnectMelaviewModePageViewModel(
            INavigationService navigationService,
            IStringLocalizer stringLocalizer,
            [Unity.Dependency("CameraPermissionChecker")] IPermissionChecker cameraPermissionChecker,
            AssistantModeProvider assistantModeProvider,
            ISettingsRepository settingsRepository) : 
            base(
                navigationService, 
                stringLocalizer)
        {
            _cameraPermissionChecker = cameraPermissionChecker;
            _assistantModeProvider = assistantModeProvider;
            _settingsRepository = settingsRepository;

            // NavigatedTo and NavigatingTo are subscribed here so each arrival on the page
            // re-reads the help setting and re-applies the assistant mode.
            NavigatedTo += OnNavigatedTo;
            NavigatingTo += OnNavigatingTo;
        }

        /// <summary>
        /// Gets the connect MELAview description.
        /// </summary>
        public string Description
        {
            get
            {
                // Localized through the indexer inherited from ViewModelBase; the key must exist
                // in the string resources.
                return this["AssistantConnectMelaview_ModeDescription"];
            }
        }

        /// <summary>
        /// Gets the enter IP address command.
        /// </summary>
        public Command EnterIpAddressCommand { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the next button should be visible.
        /// </summary>
        public bool IsNextVisible
        {
            get
            {
                // This page moves on only through its own scan, IP address and help buttons, so
                // the shared wizard Next button stays hidden.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the previous button should be visible.
        /// </summary>
        public bool IsPreviousVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the next button caption.
        /// </summary>
        public string NextCaption
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the next button command.
        /// </summary>
        public Command NextCommand
        {
            get
            {
                // Null matches the hidden Next button; nothing should bind to or execute this
                // command here.
                return null;
            }
        }

        /// <summary>
        /// Gets the previous button caption.
        /// </summary>
        public string PreviousCaption
        {
            get
            {
                return this["Assistant_Previous"];
            }
        }

        /// <summary>
        /// Gets the previous button command.
        /// </summary>
        public Command PreviousCommand { get; private set; }

        /// <summary>
        /// Gets the scan QR code command.
        /// </summary>
        public Command ScanQrCodeCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the help link should be shown.
        /// </summary>
        public bool ShowHelpLink
        {
            get
            {
                return _showHelpLink;
            }
            set
            {
                SetProperty(ref _showHelpLink, value);
            }
        }

        /// <summary>
        /// Gets the show help command.
        /// </summary>
        public Command ShowHelpCommand { get; private set; }

        /// <summary>
        /// Gets the main title for the page.
        /// </summary>
        public string MainTitle
        {
            get
            {
                return this["AssistantConnectMelaview_MainTitle"];
            }
        }

        /// <summary>
        /// Gets the title for the page.
        /// </summary>
        public string Title
        {
            get
            {
                return this["AssistantConnectMelaview_Title"];
            }
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        protected override void InitializeCommands()
        {
            // Commands are created here rather than in the constructor; each one is assigned once
            // and the properties are never reassigned afterwards.
            PreviousCommand = new Command(OnPrevious);

            ScanQrCodeCommand = new Command(OnScanQrCode);

            EnterIpAddressCommand = new Command(OnEnterIpAddress);

            ShowHelpCommand = new Command(OnShowHelp);
        }

        /// <summary>
        /// Called when the page is navigated to.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        private void OnNavigatedTo(INavigationParameters parameters)
        {
            // Any mode other than ConnectMelaviewToArchiveSealChecks, including the default value
            // when no "AssistantMode" parameter is passed, takes the sub mode path below.
            var assistantMode = parameters.GetValue<AssistantMode>("AssistantMode");

            if (assistantMode == AssistantMode.ConnectMelaviewToArchiveSealChecks)
            {
                // The archive seal checks flow is tracked through the main mode only. The early
                // return leaves AssistantSubMode at whatever it already was.
                _assistantModeProvider.AssistantMode = AssistantMode.ConnectMelaviewToArchiveSealChecks;

                return;
            }

            // Reached only for the ordinary connect flow; the main mode is left untouched.
            _assistantModeProvider.AssistantSubMode = AssistantSubMode.ConnectMelaview;
        }

        /// <summary>
        /// Called before the page is navigated to.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        private void OnNavigatingTo(INavigationParameters parameters)
        {
            // Runs on every arrival, not just the first, so a value written in OnShowHelp is
            // picked up when the user comes back. The link is visible exactly when the stored flag
            // is true.
            ShowHelpLink = _settingsRepository.GetValue<bool>("DisableMelaviewConnectivityHelp");
        }

        /// <summary>
        /// Called when the enter IP address button gets tapped.
        /// </summary>
        private void OnEnterIpAddress()
        {
            NavigateAsync("AssistantConnectMelaviewEnterIpAddressPage");
        }

        /// <summary>
        /// Called when the previous button gets tapped.
        /// </summary>
        private void OnPrevious()
        {
            GoBackAsync();
        }

        /// <summary>
        /// Called when the show help button gets tapped.
        /// </summary>
        private void OnShowHelp()
        {
            // Writing false before leaving means OnNavigatingTo reads false on return, and the
            // help link is hidden from then on.
            _settingsRepository.SetValue("DisableMelaviewConnectivityHelp", false);

            // The query string picks the MELAview variant of the shared help page and hides its
            // Next button, so the user can only go back to this page.
            NavigateAsync("AssistantAddDeviceHelpPage?type=MELAview&hideNextButton=true");
        }

        /// <summary>
        /// Called when the scan QR code button gets tapped.
        /// </summary>
        private void OnScanQrCode()
        {
            // Without camera permission, the user is routed to the permission request page instead
            // of the scanner. The check runs on each tap, so permission granted in between is
            // honoured.
            NavigateAsync(
                _cameraPermissionChecker.HasPermission ?
                    "AssistantConnectMelaviewScanQrCodePage" :
                    "AssistantRequestCameraPermissionPage");
        }
    }
}
