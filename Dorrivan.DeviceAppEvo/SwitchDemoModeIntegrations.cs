/*
 * When the settings view model raises its demo-mode switch, the demo-mode service is asked to
 * switch and is given a callback that removes demo devices from the repository. A stored device
 * counts as a demo device when the injected comparer, which Unity resolves under the name
 * SerialNumberDeviceComparer, matches it to any entry of the injected demo device array.
 */
using System.Linq;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.AppSupport.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Views.Settings;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
    class SwitchDemoModeIntegrations : Integration<SettingsPageViewModel>
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly Device[] _demoDevices;
        private readonly IDemoMode _demoMode;
        private readonly IDeviceComparer _deviceComparer;

        public SwitchDemoModeIntegrations(IDeviceRepository deviceRepository, Device[] demoDevices, IDemoMode demoMode, [Dependency("SerialNumberDeviceComparer")] IDeviceComparer deviceComparer)
        {
            _deviceRepository = deviceRepository;
            _demoDevices = demoDevices;
            _demoMode = demoMode;
            _deviceComparer = deviceComparer;
        }

        protected override void SubscribeEvents(SettingsPageViewModel viewModel)
        {
            viewModel.SwitchDemoMode += OnSwitchDemoMode;
        }

        protected override void UnsubscribeEvents(SettingsPageViewModel viewModel)
        {
            viewModel.SwitchDemoMode -= OnSwitchDemoMode;
        }

        private void OnSwitchDemoMode()
        {
            _demoMode.SwitchDemoMode(async () =>
            {
                await DeleteDemoDevices();
            });
        }

        private async Task DeleteDemoDevices()
        {
            var allDevices = await _deviceRepository.GetAllDevicesAsync();
            // Where is lazy and is evaluated during the loop over the array read above, so
            // deletions in the repository do not change the sequence being walked. Example: with
            // demo devices A and B and stored devices A and C, only A is deleted.
            var demoDevices = allDevices.Where(device => _demoDevices.Contains(device, _deviceComparer));

            foreach (var device in demoDevices)
            {
                _deviceRepository.DeleteDevice(device);
            }
        }
    }
}
