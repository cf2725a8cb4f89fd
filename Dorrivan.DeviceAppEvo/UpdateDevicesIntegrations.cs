/*
 * Periodically refreshes stored devices and passes each refreshed device to the view model. The
 * constructor hooks the timer and starts it, so polling begins as soon as the object is built,
 * with or without a view model. On each tick, unless updates are suspended, every repository
 * device that the update checker accepts is updated. Updating a device means fetching it from the
 * communication service, running it through three history-based state filters, recording it in the
 * device history and reporting it. The view model's events aren't used.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.Threading.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
    class UpdateDevicesIntegrations : Integration<IUpdatedDevicesViewModel>
    {
        private readonly ITimer _timer;
        private readonly IDeviceCommunicationService _deviceCommunicationService;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDeviceHistoryProvider _deviceHistory;
        private readonly IDeviceStateFilter _notConnectedFilter;
        private readonly IDeviceStateFilter _undefProgramResultFilter;
        private readonly IDeviceStateFilter _conductivityBugFilter;
        private readonly DeviceUpdateChecker _deviceUpdateChecker;
        private readonly IDeviceUpdateSuspender _deviceUpdateSuspender;

        public UpdateDevicesIntegrations([Dependency("DeviceUpdateTimer")] ITimer timer, 
            IDeviceCommunicationService deviceCommunicationService, IDeviceRepository deviceRepository, IDeviceHistoryProvider deviceHistory, [Dependency("NotConnectedFilter")] IDeviceStateFilter notConnectedFilter, 
            [Dependency("UndefProgramResultFilter")] IDeviceStateFilter undefProgramResultFilter, [Dependency("ConductivityStatusBugFilter")] IDeviceStateFilter conductivityBugFilter, 
            DeviceUpdateChecker deviceUpdateChecker, IDeviceUpdateSuspender deviceUpdateSuspender)
        {
            _timer = timer;
            _deviceCommunicationService = deviceCommunicationService;
            _deviceRepository = deviceRepository;
            _deviceHistory = deviceHistory;
            _notConnectedFilter = notConnectedFilter;
            _undefProgramResultFilter = undefProgramResultFilter;
            _conductivityBugFilter = conductivityBugFilter;
            _deviceUpdateChecker = deviceUpdateChecker;
            _deviceUpdateSuspender = deviceUpdateSuspender;

            // ViewModel is read when each device finishes, so updates completing while no view
            // model is attached are dropped.
            StartDeviceUpdate((device) =>
            {
                ViewModel?.OnUpdatedDevice(device);
            });
        }

        protected override void SubscribeEvents(IUpdatedDevicesViewModel viewModel)
        {
        }

        protected override void UnsubscribeEvents(IUpdatedDevicesViewModel viewModel)
        {
        }

        private void StartDeviceUpdate(Action<Device> onUpdatedDevice)
        {
            _timer.Elapsed += async (s, e) =>
            {
                // The suspender is checked once per tick. Updates already started by earlier ticks
                // keep running.
                if (_deviceUpdateSuspender.SuspendDeviceUpdate)
                {
                    return;
                }

                var devices = await _deviceRepository.GetAllDevicesAsync();
                
                foreach (Device device in devices)
                {
                    if (_deviceUpdateChecker.ShouldUpdate(device))
                    {
                        // UpdateDevice is async void and isn't awaited, so the devices accepted in
                        // one tick are fetched concurrently.
                        UpdateDevice(device, onUpdatedDevice);
                    }
                }
            };
            
            _timer.Start();
        }

        private async void UpdateDevice(Device device, Action<Device> onDeviceUpdated)
        {    
            // The updating mark covers only the fetch. Filtering and history recording happen
            // after it is cleared.
            _deviceUpdateChecker.SetIsUpdating(device, true);
            
            Device updatedDevice = await GetUpdatedDevice(device);

            _deviceUpdateChecker.SetIsUpdating(device, false);

            // Filters run in the order not-connected, conductivity, undefined program result, each
            // receiving the previous result. The history is fetched again for each filter call.
            updatedDevice = ApplyFilter(updatedDevice, _notConnectedFilter);
            updatedDevice = ApplyFilter(updatedDevice, _conductivityBugFilter);
            updatedDevice = ApplyFilter(updatedDevice, _undefProgramResultFilter);

            UpdateDeviceHistory(updatedDevice);
            onDeviceUpdated(updatedDevice);
        }
        
        private Device ApplyFilter(Device currentState, IDeviceStateFilter filter)
        {
            Device[] deviceHistory = _deviceHistory.GetDeviceHistory(currentState);
            return filter.FilterDeviceState(currentState, deviceHistory);
        }

        private async Task<Device> GetUpdatedDevice(Device device)
        {
            // One device is sent, and Single throws unless exactly one device comes back.
            Device updatedDevice = (await _deviceCommunicationService.UpdateDevicesInfoAsync(new[] { device })).Single();
            // Persistent properties are copied from the stored device onto the freshly fetched
            // one.
            updatedDevice.CopyPersistentPropertiesFrom(device);

            return updatedDevice;
        }

        private void UpdateDeviceHistory(Device updatedDevice)
        {
            // A changed state is appended as a new history entry; an unchanged state overwrites
            // the latest entry.
            if (_deviceHistory.HasChangedState(updatedDevice))
            {
                _deviceHistory.AddState(updatedDevice);
                return;
            }

            _deviceHistory.UpdateLastState(updatedDevice);
        }
    }
}
