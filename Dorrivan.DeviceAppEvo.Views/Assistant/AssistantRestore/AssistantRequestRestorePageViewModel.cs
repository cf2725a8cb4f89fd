/*
 * Backs the assistant step for restoring a local backup, which needs external storage permission
 * first. Next is hidden and has no command, so the user moves on only through
 * GrantPermissionCommand. That command runs the permission checker with callbacks. One callback
 * navigates to the provider's after-restore page with RestoreSource.Local. Another puts a denial
 * message in ErrorText. A third shows an alert pointing the user to the settings.
 */
namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRestore
{
    using System;

    using Acr.UserDialogs;

    using Dorrivan.DeviceAppEvo.MVVM;
    using Dorrivan.DeviceAppEvo.Views.Settings.RestoreBackup;
    using Dorrivan.Libs.App.Globalization.Contracts;
    using Dorrivan.Libs.App.SystemServices.Contracts;
    using Dorrivan.Libs.App.UserInterface.Contracts;

    using Prism.Navigation;

    using Unity;

    using Xamarin.Forms;

    internal class AssistantRequestRestorePageViewModel : ViewModelBase, IAssistantViewModel
    {
        private readonly IAssistantPageProvider _assistantPageProvider;
        /// <summary>
        /// Injected as the Unity registration named ExternalStoragePermissionChecker rather than
        /// the default IPermissionChecker registration.
        /// </summary>
        private readonly IPermissionChecker _externalStoragePermissionChecker;
        private string _errorText;

        public AssistantRequestRestorePageViewModel(
            INavigationService navigationService, 
            IStringLocalizer stringLocalizer, 
            IAssistantPageProvider assistantPageProvider, 
            [Unity.Dependency("ExternalStoragePermissionChecker")] IPermissionChecker externalStoragePermissionChecker,
            IUserDialogs userDialogs)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _assistantPageProvider = assistantPageProvider;
            _externalStoragePermissionChecker = externalStoragePermissionChecker;
        }

        public string Description => this["Assistant_Restore_Description_Android"];
        public bool IsNextVisible => false;
        public bool IsPreviousVisible => true;
        public string MainTitle => this["Assistant_Title"];
        public string NextCaption => null;
        public Command NextCommand => null;
        public string PreviousCaption => this["Assistant_Previous"];
        public Command PreviousCommand { get; private set; }
        public Command GrantPermissionCommand { get; private set; }
        public string Title => this["Settings_RestoreBackup"];

        public string ErrorText
        {
            get => _errorText;
            // Only this class writes it. It is cleared at the start of each permission attempt and
            // filled by the denial callback.
            private set => SetProperty(ref _errorText, value);
        }

        protected override void InitializeCommands()
        {
            PreviousCommand = new Command(OnPrevious);
            GrantPermissionCommand = new Command(OnGrantPermission);
        }

        private async void OnPrevious()
        {
            await GoBackAsync();
        }
        
        private async void OnGrantPermission()
        {
            // Clears a message left by an earlier denial, so a retry starts with no error shown.
            ErrorText = string.Empty;

            await _externalStoragePermissionChecker.CheckAndRequestPermissionAsync(
                async () => {
                    var afterRestorePage = await _assistantPageProvider.GetPageAfterRestoreConfirmation();
                    // The ../ prefix makes Prism go back one page before navigating, so the next
                    // page replaces this one instead of stacking on top of it.
                    var path = $"../{afterRestorePage}";
                    var navigationParameters = new NavigationParameters();

                    // The receiving page gets the source under the key RestoreSource. Both sides
                    // must use the same key string.
                    navigationParameters.Add("RestoreSource", RestoreSource.Local);

                    await NavigateAsync(path, navigationParameters);
                },
                () => {
                    this.ErrorText = this["DeniedExternalStoragePermission"];
                },
                () => {
                    UserDialogs.Alert(this["RequestPermissionsFromSettings"]);
                },
                e => {
                });
        }
    }
}
