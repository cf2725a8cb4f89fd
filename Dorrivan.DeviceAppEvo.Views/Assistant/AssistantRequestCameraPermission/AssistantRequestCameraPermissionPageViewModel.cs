/*
 * Backs the assistant step that asks for camera permission before QR scanning. The grant command
 * passes four callbacks to the injected permission checker. The first callback navigates to a scan
 * page chosen from the assistant's mode and sub-mode. The second and third set different localized
 * error texts, and the fourth takes an argument and ignores it. Next is hidden and does nothing,
 * so granting permission is the only way forward, while Previous simply goes back.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Navigation;
using Unity;


namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRequestCameraPermission
{
    public class AssistantRequestCameraPermissionPageViewModel : ViewModelBase, IAssistantViewModel
    {
        /// <summary>
        /// The Unity Dependency attribute resolves the implementation registered under the name
        /// "CameraPermissionChecker" instead of the default registration for the interface.
        /// </summary>
        private readonly IPermissionChecker _cameraPermissionChecker;
        /// <summary>
        /// Read only when navigation happens, so the mode in effect at that moment picks the scan
        /// page.
        /// </summary>
        private readonly AssistantModeProvider _assistantModeProvider;
        private string _errorText;


        public AssistantRequestCameraPermissionPageViewModel(INavigationService navigationService,
                                                             IStringLocalizer stringLocalizer,
                                                             [Dependency("CameraPermissionChecker")]
                                                             IPermissionChecker cameraPermissionChecker,
                                                             AssistantModeProvider assistantModeProvider,
                                                             IUserDialogs userDialogs)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _cameraPermissionChecker = cameraPermissionChecker;
            _assistantModeProvider = assistantModeProvider;
        }


        public String Description
        {
            get { return this["AssistantRequestCameraPermissionPage_Description"]; }
        }

        /// <summary>
        /// Bound to the grant button and runs OnGrantPermission.
        /// </summary>
        public Xamarin.Forms.Command GrantPermissionCommand { get; private set; }

        public Boolean IsNextVisible
        {
            get { return false; }
        }

        public Boolean IsPreviousVisible
        {
            get { return true; }
        }

        public String NextCaption
        {
            get { return String.Empty; }
        }

        public Xamarin.Forms.Command NextCommand { get; private set; }

        public String PreviousCaption
        {
            get { return this["Assistant_Previous"]; }
        }

        public Xamarin.Forms.Command PreviousCommand { get; private set; }

        public String MainTitle
        {
            get { return this["Assistant_Title"]; }
        }

        public String Title
        {
            get { return this["AssistantRequestCameraPermissionPage_Title"]; }
        }

        public String ErrorText
        {
            get { return _errorText; }
            private set { SetProperty(ref _errorText, value); }
        }


        protected override void InitializeCommands()
        {
            // Kept as an empty command so that a binding to NextCommand still gets a non-null
            // object while Next is hidden.
            NextCommand = new Xamarin.Forms.Command(() => {  });
            PreviousCommand = new Xamarin.Forms.Command(OnPrevious);
            GrantPermissionCommand = new Xamarin.Forms.Command(OnGrantPermission);
        }

        private void OnGrantPermission()
        {
            // The result of this call is not awaited, so the callbacks run whenever the checker
            // invokes them, after this method has returned.
            _cameraPermissionChecker.CheckAndRequestPermissionAsync(async () =>
                                                                    {
                                                                        await NavigateToScanPage();
                                                                    },
                                                                    () =>
                                                                    {
                                                                        // ErrorText has a private setter built on
                                                                        // SetProperty, so each callback's text reaches the
                                                                        // bound view through a change notification.
                                                                        ErrorText = this["DeniedCameraPermission"];
                                                                    },
                                                                    () =>
                                                                    {
                                                                        ErrorText = this["RequestPermissionsFromSettings"];
                                                                    },
                                                                    (e) =>
                                                                    {
                                                                    });
        }

        private Task NavigateToScanPage()
        {
            // Either condition is enough. For example, main mode
            // ConnectMelaviewToArchiveSealChecks leads to the Melaview scan page whatever the
            // sub-mode is, and sub-mode ConnectMelaview does the same under any main mode. Every
            // other combination uses the generic scan page.
            if ((_assistantModeProvider.AssistantMode == AssistantMode.ConnectMelaviewToArchiveSealChecks) || 
                (_assistantModeProvider.AssistantSubMode == AssistantSubMode.ConnectMelaview))
            {
                // The navigation task is returned so that the async grant callback awaits it.
                return NavigateAsync("../AssistantConnectMelaviewScanQrCodePage");
            }
            else
            {
                return NavigateAsync("../AssistantScanQrCodePage");
            }
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }
    }
}
