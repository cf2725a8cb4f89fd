/*
 * Connects any view model implementing IKeepAwakeViewmodel to the app keep-awake service by
 * handling its request and release events. A request turns keep-awake on only when at least one
 * device is stored and the "PreventDeviceSleepMode" setting is true. A release always stops it.
 */
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Database.Devices;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.SystemServices.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo
{
    internal class KeepAwakeIntegration : Integration<IKeepAwakeViewmodel>
    {
        private readonly DeviceRepository _devicesRepository;

        private readonly IKeepAppAwakeService _keepAppAwakeService;

        private readonly ISettingsRepository _settingsRepository;

        public KeepAwakeIntegration(DeviceRepository devicesRepository,
                                    IKeepAppAwakeService keepAppAwakeService,
                                    ISettingsRepository settingsRepository)
        {
            _devicesRepository = devicesRepository;
            _keepAppAwakeService = keepAppAwakeService;
            _settingsRepository = settingsRepository;
        }

        /// <summary>
        /// Both handlers are method groups, so the unsubscribe below removes exactly these
        /// delegates.
        /// </summary>
        protected override void SubscribeEvents(IKeepAwakeViewmodel viewModel)
        {
            viewModel.RequestKeepAppAwake += OnRequestKeepAppAwake;
            viewModel.ReleaseKeepAppAwake += OnReleaseKeepAppAwake;
        }

        protected override void UnsubscribeEvents(IKeepAwakeViewmodel viewModel)
        {
            viewModel.RequestKeepAppAwake -= OnRequestKeepAppAwake;
            viewModel.ReleaseKeepAppAwake -= OnReleaseKeepAppAwake;
        }

        private async void OnRequestKeepAppAwake()
        {
            // The check awaits a repository query, so keep-awake starts only after the device list
            // has been read.
            if (await ShouldKeepAwake())
            {
                _keepAppAwakeService.KeepAppAwake();
            }
        }

        private void OnReleaseKeepAppAwake()
        {
            // Unconditional, with no check of devices or settings, so any release stops
            // keep-awake.
            _keepAppAwakeService.StopKeepingAppAwake();
        }

        private async Task<bool> ShouldKeepAwake()
        {
            var devices = await _devicesRepository.GetAllDevicesAsync();
            // Read on every request rather than cached, so a changed setting takes effect on the
            // next request.
            bool keepAwakeSettingValue = _settingsRepository.GetValue<bool>("PreventDeviceSleepMode");

            // Both conditions are needed. For example, with two stored devices but the setting
            // false, the result is false and the service is not called.
            return devices.Any() && keepAwakeSettingValue;
        }
    }
}
