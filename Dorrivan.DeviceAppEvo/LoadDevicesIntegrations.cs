/*
 * Answers the view model's load request with every stored device, ordered by the sorting domain. A
 * device that has stored history is replaced by its last recorded state, which takes the
 * repository's designation and IP address.
 */
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
    /// <summary>
    ///     Loads devices at view model startup.
    /// </summary>
    internal class
        LoadDevicesIntegrations : Integration<ILoadDevicesViewModel>
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDeviceHistoryProvider _deviceHistoryProvider;
        private readonly IDeviceSortingDomain _deviceSortingDomain;

        public LoadDevicesIntegrations(IDeviceRepository deviceRepository,
            IDeviceHistoryProvider deviceHistoryProvider, IDeviceSortingDomain deviceSortingDomain)
        {
            _deviceRepository = deviceRepository;
            _deviceHistoryProvider = deviceHistoryProvider;
            _deviceSortingDomain = deviceSortingDomain;
        }
        
        protected override void SubscribeEvents(ILoadDevicesViewModel viewModel)
        {
            viewModel.LoadDevices += OnLoadDevices;
        }

        protected override void UnsubscribeEvents(ILoadDevicesViewModel viewModel)
        {
            viewModel.LoadDevices -= OnLoadDevices;
        }
        
        private async void OnLoadDevices()
        {
            var devices = await _deviceRepository.GetAllDevicesAsync();
            
            // Select is deferred, so the history lookups and merges run when the view model
            // enumerates the result, once per enumeration.
            var orderedDevices = _deviceSortingDomain.OrderDevices(devices).Select(FillTransientStateFromHistory);
            
            ViewModel?.OnLoadedDevices(orderedDevices);
        }

        private Device FillTransientStateFromHistory(Device device)
        {
            if (_deviceHistoryProvider.HasAnyStoredStates(device))
            {
                var historyDevice = _deviceHistoryProvider.GetLastState(device);
                // The history object becomes the result, and only two fields come from the
                // repository record.
                return MergeTransientAndPersistentState(historyDevice, device);
            }

            return device;
        }
        
        /// <summary>
        /// The history object is changed in place and returned. For example, a last state recorded
        /// under an old designation and address comes back with the repository's current
        /// designation and address but keeps all its other recorded values.
        /// </summary>
        private Device MergeTransientAndPersistentState(Device transientState, Device persistentState)
        {
            transientState.Designation = persistentState.Designation;
            transientState.IpAddress = persistentState.IpAddress;

            return transientState;
        }
    }
}
