/*
 * Start, sync and two filter events go out; callbacks return device errors, the current filter
 * values, whether local items exist, and sync failure.
 */
using System;
using System.Collections.Generic;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface ITroubleshootingViewModel
    {
        /// <summary>
        /// Settable, so callers outside the view model can toggle it.
        /// </summary>
        bool IsBusy { get; set; }
        event Action Start;
        event Action SyncDeviceErrors;
        event Action<string> FilterByErrorCode;
        event Action<string> FilterByDeviceType;
        void OnHasLocalItems(bool hasLocalItems);
        void OnLoadedDeviceErrors(IEnumerable<DeviceError> deviceErrors);
        void OnLoadedFilters(string errorCode, string deviceType);
        void OnSyncError();
    }
}
