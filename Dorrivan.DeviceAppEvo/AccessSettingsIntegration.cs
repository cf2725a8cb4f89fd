/*
 * Connects the settings page view model to stored settings: a load request from the view model
 * reads settings from the repository and passes them back through OnLoadedSettings, and a save
 * request applies the crash-log flag to the app-center service and then persists the settings.
 */
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Views.Settings;
using Dorrivan.Libs.App.AppCenter.Contracts;

namespace Dorrivan.DeviceAppEvo
{
    internal class AccessSettingsIntegration : Integration<SettingsPageViewModel>
    {
        private readonly ISettingsRepository _settingsRepository;
        private readonly IAppCenterService _appCenterService;

        public AccessSettingsIntegration(ISettingsRepository settingsRepository, IAppCenterService appCenterService)
        {
            _settingsRepository = settingsRepository;
            _appCenterService = appCenterService;
        }
        
        protected override void SubscribeEvents(SettingsPageViewModel viewModel)
        {
            viewModel.LoadSettings += OnLoadSettings;
            viewModel.SaveSettings += OnSaveSettings;
        }

        /// <summary>
        /// Removes the same handler methods that SubscribeEvents added, so the view model stops
        /// calling into this object.
        /// </summary>
        protected override void UnsubscribeEvents(SettingsPageViewModel viewModel)
        {
            viewModel.LoadSettings -= OnLoadSettings;
            viewModel.SaveSettings -= OnSaveSettings;
        }

        private void OnLoadSettings()
        {
            var settings = _settingsRepository.LoadSettings();
            ViewModel.OnLoadedSettings(settings);
        }

        /// <summary>
        /// The crash-log flag is applied before saving, so if EnableCrashLog throws, the settings
        /// are not persisted.
        /// </summary>
        private void OnSaveSettings(Core.Settings settings)
        {
            _appCenterService.EnableCrashLog(settings.EnableCrashLog);
            _settingsRepository.SaveSettings(settings);
        }
    }
}
