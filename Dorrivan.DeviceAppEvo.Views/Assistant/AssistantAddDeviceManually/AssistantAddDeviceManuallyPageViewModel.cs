/*
 * View model for the assistant step where a device is added manually. The back command returns to
 * the previous page. The next command takes a device type as its parameter and reads a per-type
 * boolean setting. It then navigates either to the help page or straight to the mode-selection
 * page, passing the type on in the query string.
 */
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceManually
{
    class AssistantAddDeviceManuallyPageViewModel : ViewModelBase, IAssistantViewModel
    {
        private readonly ISettingsRepository _settingsRepository;

        public AssistantAddDeviceManuallyPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, ISettingsRepository settingsRepository) : base(navigationService, stringLocalizer)
        {
            _settingsRepository = settingsRepository;
        }

        public string Description => this["AssistantAddDeviceManuallyPage_Description"];
        /// <summary>
        /// The next button is hidden and its caption is empty, but NextCommand is still created and
        /// is driven through its string command parameter.
        /// </summary>
        public bool IsNextVisible => false;

        public bool IsPreviousVisible => true;

        public string NextCaption => string.Empty;

        public Command NextCommand { get; private set; }

        public string PreviousCaption => this["Assistant_Previous"];

        public Command PreviousCommand { get; private set; }

        public string MainTitle => this["Assistant_Title"];

        public string Title => this["AssistantWelcomePage_AddDeviceManually"];

        protected override void InitializeCommands()
        {
            // In Xamarin.Forms, Command<string> derives from Command, so it fits the Command-typed
            // property while passing the command parameter to OnNext as a string.
            NextCommand = new Command<string>(OnNext);
            PreviousCommand = new Command(OnPrevious);
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }

        private void OnNext(string type)
        {
            var propertyName = SettingsPropertyMapper.GetDisableHelpPropertyForType(type);
            var helpDisabled = _settingsRepository.GetValue<bool>(propertyName);
            // Example: if the mapped setting for type X reads true, the target is
            // AssistantSelectAddDeviceModePage?type=X; if it reads false, the help page gets the
            // same query.
            var targetPage = helpDisabled ? "AssistantSelectAddDeviceModePage" : "AssistantAddDeviceHelpPage";
            NavigateAsync($"{targetPage}?type={type}");
        }
    }
}
