/*
 * Connects the troubleshooting view model to device error data. It handles the view model's Start,
 * SyncDeviceErrors, FilterByErrorCode and FilterByDeviceType events. Each handler reads or updates
 * the current error code and device type in the shared filter store, loads errors from the Azure
 * data service and calls back into the view model. Every result goes through
 * GetFilteredDeviceErrors. Callbacks use ViewModel?., so results arriving while no view model is
 * attached are dropped.
 */
using Dorrivan.DeviceAppEvo.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Azure.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.DeviceErrors.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Unity;
using DeviceError = Dorrivan.Libs.App.Core.DeviceError;

namespace Dorrivan.DeviceAppEvo
{
    class TroubleshootingIntegrations : Integration<ITroubleshootingViewModel>
    {
        private readonly IAzureDataService<DeviceError> _deviceErrorDataService;
        private readonly IDeviceErrorFilterFactory _deviceErrorFilterFactory;
        private readonly IDeviceErrorFilterStore _deviceErrorFilterStore;
        private readonly ILocaleProvider _localeProvider;
        private readonly IThrottledExecution _throttledExecution;
        private readonly Libs.App.SystemServices.Contracts.IDispatcher _dispatcher;

        public TroubleshootingIntegrations(IAzureDataService<DeviceError> deviceErrorDataService, 
            IDeviceErrorFilterFactory deviceErrorFilterFactory, IDeviceErrorFilterStore deviceErrorFilterStore, [Dependency("SettingsLocaleProvider")] ILocaleProvider localeProvider, 
            [Dependency("InputThrottledExecution")] IThrottledExecution throttledExecution, Libs.App.SystemServices.Contracts.IDispatcher dispatcher)
        {
            _deviceErrorDataService = deviceErrorDataService;
            _deviceErrorFilterFactory = deviceErrorFilterFactory;
            _deviceErrorFilterStore = deviceErrorFilterStore;
            _localeProvider = localeProvider;
            _throttledExecution = throttledExecution;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Each handler added here is removed in UnsubscribeEvents. A handler added in only one of
        /// the two methods would stay attached to a detached view model.
        /// </summary>
        protected override void SubscribeEvents(ITroubleshootingViewModel viewModel)
        {
            viewModel.Start               += OnStart;
            viewModel.SyncDeviceErrors    += OnSyncDeviceErrors;
            viewModel.FilterByErrorCode   += OnFilterByErrorCode;
            viewModel.FilterByDeviceType  += OnFilterByDeviceType;
        }

        protected override void UnsubscribeEvents(ITroubleshootingViewModel viewModel)
        {
            viewModel.Start               -= OnStart;
            viewModel.SyncDeviceErrors    -= OnSyncDeviceErrors;
            viewModel.FilterByErrorCode   -= OnFilterByErrorCode;
            viewModel.FilterByDeviceType  -= OnFilterByDeviceType;
        }

        /// <summary>
        /// Successful syncs deliver the re-filtered list, and failures call OnSyncError. The busy
        /// flag isn't touched on this path.
        /// </summary>
        private void OnSyncDeviceErrors()
        {
            SyncDeviceErrors((issues) =>
            {
                ViewModel?.OnLoadedDeviceErrors(issues);

            }, () => 
            {
                ViewModel?.OnSyncError();
            });
        }

        /// <summary>
        /// Busy state is forwarded through SetViewModelIsBusy, which ignores calls while no view
        /// model is attached.
        /// </summary>
        private void OnFilterByDeviceType(string deviceType)
        {
            FilterByDeviceType(deviceType, (errors) =>
            {
                ViewModel?.OnLoadedDeviceErrors(errors);
            }, (isBusy) =>
            {
                SetViewModelIsBusy(isBusy);
            });
        }

        private void OnFilterByErrorCode(string errorCode)
        {
            FilterByErrorCode(errorCode, (issues) =>
            {
                ViewModel?.OnLoadedDeviceErrors(issues);

            }, SetViewModelIsBusy);
        }

        private void OnStart()
        {
            Start((errorCode, deviceType) =>
            {
                ViewModel?.OnLoadedFilters(errorCode, deviceType);

            }, (errors) =>
            {
                ViewModel?.OnLoadedDeviceErrors(errors);
            }, (b) => 
            {
                ViewModel?.OnHasLocalItems(b);

            }, SetViewModelIsBusy);
        }

        /// <summary>
        /// The new device type is stored before loading, so later error-code filtering and syncs
        /// combine with it. The error code comes from the store, not from the view model. Busy
        /// stays true for the whole load.
        /// </summary>
        private async void FilterByDeviceType(string deviceType, Action<IEnumerable<DeviceError>> onLoadedIssues, Action<bool> onIsBusy)
        {
            onIsBusy(true);
            _deviceErrorFilterStore.DeviceType = deviceType;

            var errorCode = _deviceErrorFilterStore.ErrorCode;
            
            var errors = await GetFilteredDeviceErrors(errorCode, deviceType);
            onLoadedIssues(errors);

            onIsBusy(false);
        }

        private void FilterByErrorCode(string errorCode, Action<IEnumerable<DeviceError>> onLoadedIssues, Action<bool> onIsBusy)
        {
            // The code is stored before throttling, so syncs and device-type changes see it even
            // if the throttled load hasn't run yet.
            _deviceErrorFilterStore.ErrorCode = errorCode;

            _throttledExecution.Throttle(() =>
            {
                // Device type is read when the throttled action runs, while errorCode is the value
                // captured from this call.
                var deviceType = _deviceErrorFilterStore.DeviceType;

                // Busy changes, the load and the result callback all run through the dispatcher
                // rather than on the throttle's thread.
                _dispatcher.Dispatch(async () =>
                {
                    onIsBusy(true);

                    var errors = await GetFilteredDeviceErrors(errorCode, deviceType);
                    onLoadedIssues(errors);

                    onIsBusy(false);
                });
            });
        }

        private async void SyncDeviceErrors(Action<IEnumerable<DeviceError>> onLoadedDeviceErrors, Action onSyncError)
        {
            // After a successful sync, the filters are re-read from the store and the list is
            // reloaded. A sync exception goes to onSyncError, and the middle handler is empty.
            await _deviceErrorDataService.Sync().HandleTask(async () =>
                {
                    var errorCode  = _deviceErrorFilterStore.ErrorCode;
                    var deviceType = _deviceErrorFilterStore.DeviceType;
                    
                    var errors = await GetFilteredDeviceErrors(errorCode, deviceType);
                    onLoadedDeviceErrors(errors);
                },
                () =>
                {
                },
                (e) =>
                {
                    onSyncError();
                });
        }

        /// <summary>
        /// Loads all errors and narrows them with the language filter, then the error code filter,
        /// then the device type filter, each filter's output feeding the next. The locale is read
        /// on each call, so a language change applies to the next load. "en" is passed to the
        /// language filter alongside the locale's language.
        /// </summary>
        private async Task<IEnumerable<DeviceError>> GetFilteredDeviceErrors(string errorCode, string deviceType)
        {
            var locale = _localeProvider.GetLocale();

            var issues = await _deviceErrorDataService.GetData();
            
            var languageFilter = _deviceErrorFilterFactory.CreateLanguageFilter(locale.Language, "en");
            var errorCodeFilter = _deviceErrorFilterFactory.CreateErrorCodeFilter(errorCode);
            var deviceTypeFilter = _deviceErrorFilterFactory.CreateDeviceTypeFilter(deviceType);

            issues = languageFilter.Filter(issues);
            issues = errorCodeFilter.Filter(issues);
            issues = deviceTypeFilter.Filter(issues);

            return issues;
        }

        /// <summary>
        /// Looks at the unfiltered data, so the flag is true even when the current filters match
        /// nothing.
        /// </summary>
        private async Task<bool> HasLocalItemsAsync()
        {
            var localData = await _deviceErrorDataService.GetData();
            return localData.Any();
        }

        /// <summary>
        /// The local-items flag and the stored filters reach the view model before the filtered
        /// list does. This means the filter controls are filled before the results arrive. GetData
        /// is called twice per start: once here for the flag, and once in the filtered load.
        /// </summary>
        private async void Start(Action<string, string> onLoadedFilters, Action<IEnumerable<DeviceError>> onLoadedIssues, Action<bool> onHasLocalIssues, Action<bool> onIsBusy)
        {
            onIsBusy(true);
            onHasLocalIssues(await HasLocalItemsAsync());
            var errorCode = _deviceErrorFilterStore.ErrorCode;
            var deviceType = _deviceErrorFilterStore.DeviceType;

            onLoadedFilters(errorCode, deviceType);

            var issues = await GetFilteredDeviceErrors(errorCode, deviceType);
            onLoadedIssues(issues);
            onIsBusy(false);
        }

        /// <summary>
        /// The busy flag is set only when a view model is attached.
        /// </summary>
        private void SetViewModelIsBusy(bool isBusy)
        {
            if (ViewModel != null)
            {
                ViewModel.IsBusy = isBusy;
            }
        }
    }
}
