/*
 * Drives an assistant step that asks for access to the device contacts. The grant command hands
 * three callbacks to the injected permission checker. The first callback navigates to the service
 * contact selection page. The other two put different localized messages into ErrorText, which
 * raises change notification through SetProperty. The next command, captioned as skip, leaves the
 * assistant, while the previous button is hidden and bound to a command that does nothing.
 */
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.UserInterface;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRequestContactsPermission
{
	public class AssistantRequestContactsPermissionPageViewModel : ViewModelBase, IAssistantViewModel
    {
        /// <summary>
        /// Injected through the Unity registration named ContactsPermissionChecker rather than an
        /// unnamed IPermissionChecker registration.
        /// </summary>
        private readonly IPermissionChecker _contactsPermissionChecker;
        private readonly IAssistantHelper _assistantHelper;
        private string _errorText;

        /// <summary>
        /// A command that does nothing, so the previous binding always has a non-null target even
        /// though the button is hidden.
        /// </summary>
        public Command PreviousCommand { get; } = new Command(() => { });

        public AssistantRequestContactsPermissionPageViewModel(INavigationService navigationService,IStringLocalizer stringLocalizer, [Unity.Dependency("ContactsPermissionChecker")] IPermissionChecker contactsPermissionChecker, IUserDialogs userDialogs, IAssistantHelper assistantHelper) 
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _contactsPermissionChecker = contactsPermissionChecker;
            _assistantHelper = assistantHelper;
        }

        public string Description => this["AssistantRequestContactsPermissionPage_Description"];

        public string NextCaption => this["Assistant_Skip"];

        public string PreviousCaption => string.Empty;

        public Command GrantPermissionCommand { get; private set; }

        public bool IsNextVisible => true;

        public bool IsPreviousVisible => false;

        public Command NextCommand { get; private set; }

        public string MainTitle => this["Assistant_Title"];

        public string Title => this["AssistantRequestContactsPermissionPage_Title"];

        public string ErrorText
        {
            get => _errorText; 
            private set => SetProperty(ref _errorText, value); 
        }

        /// <summary>
        /// GrantPermissionCommand and NextCommand stay null until this override runs.
        /// </summary>
        protected override void InitializeCommands()
        {
            NextCommand = new Command(OnNext);
            GrantPermissionCommand = new Command(OnGrantPermission);
        }

        /// <summary>
        /// Declared async void so it fits the parameterless Command action; the fourth callback
        /// takes one argument and does nothing with it.
        /// </summary>
        private async void OnGrantPermission()
        {
			await _contactsPermissionChecker.CheckAndRequestPermissionAsync(() =>
			{
				NavigateAsync("AssistantSelectServiceContactPage");
			}, () =>
			{
				ErrorText = this["DeniedContactsPermission"];
			}, () =>
			{
				ErrorText = this["RequestPermissionsFromSettings"];
			}, (e) =>
			{
			});
        }

        /// <summary>
        /// Skipping leaves the assistant entirely instead of moving on to a later step.
        /// </summary>
        private void OnNext()
        {
            _assistantHelper.LeaveAssistant();
        }
    }
}
