using Dorrivan.DeviceAppEvo.Database.Contracts;
using Prism.Navigation;

namespace Dorrivan.DeviceAppEvo.Views.Assistant
{
    /// <summary>
    /// Ends the assistant: its mode is reset, and leaving records the finished quick start and
    /// returns to the device list in place of the assistant's pages.
    /// </summary>
    public class AssistantHelper : IAssistantHelper
    {
        private readonly INavigationService _navigationService;
        private readonly AssistantModeProvider _assistantModeProvider;
        private readonly ISettingsRepository _settingsRepository;

        public AssistantHelper(INavigationService navigationService, AssistantModeProvider assistantModeProvider, ISettingsRepository settingsRepository)
        {
            _navigationService = navigationService;
            _assistantModeProvider = assistantModeProvider;
            _settingsRepository = settingsRepository;
        }

        public void LeaveAssistant()
        {
            LeavingAssistant();

            var settings = _settingsRepository.LoadSettings();
            settings.HasFinishedQuickStart = true;
            _settingsRepository.SaveSettings(settings);

            _navigationService.NavigateAsync("/MenuViewWrapper/NavigationRootPage/DevicesPage");
        }

        public void LeavingAssistant()
        {
            _assistantModeProvider.AssistantMode = AssistantMode.Unknown;
            _assistantModeProvider.AssistantSubMode = AssistantSubMode.Default;
        }
    }
}
