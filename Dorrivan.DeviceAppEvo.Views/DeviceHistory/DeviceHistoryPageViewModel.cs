/*
 * Builds the history list each time the page is navigated to with a "device" parameter. It asks
 * IDeviceHistoryProvider for that device's recorded states, reverses them and wraps each state in
 * a DeviceEventViewModel with an image and a text from IStatusUiRepresentation.
 * ItemSelectedCommand takes a device state and navigates only for error, interruption and warning
 * states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Devices;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.DeviceHistory
{
    /// <summary>
    /// The states the app recorded for the device given as "device", newest first; an error or
    /// warning opens in the detail page.
    /// </summary>
    public class DeviceHistoryPageViewModel : ViewModelBase
    {
        private readonly IDeviceHistoryProvider _deviceHistoryProvider;
        private readonly IStatusUiRepresentation _statusUiRepresentation;
        /// <summary>
        /// Null until a device parameter arrives. After that the list is replaced as a whole, so
        /// bindings see one property change rather than changes to single items.
        /// </summary>
        private IReadOnlyList<DeviceEventViewModel> _deviceEvents;

        public DeviceHistoryPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
            IDeviceHistoryProvider deviceHistoryProvider, IStatusUiRepresentation statusUiRepresentation)
            : base(navigationService, stringLocalizer)
        {
            _deviceHistoryProvider = deviceHistoryProvider;
            _statusUiRepresentation = statusUiRepresentation;
            NavigatingTo += OnNavigatingTo;
        }

        public IReadOnlyList<DeviceEventViewModel> DeviceEvents
        {
            get => _deviceEvents;
            private set => SetProperty(ref _deviceEvents, value);
        }

        public Command ItemSelectedCommand { get; private set; }

        protected override void InitializeCommands()
        {
            // The detail page shows errors and warnings only; other entries stay as they are when tapped.
            ItemSelectedCommand = new Command<Device>(device => NavigateAsync("DeviceHistoryDetailPage", new NavigationParameters { { "device", device } }),
                device => device.State == Core.DeviceState.Error || device.State == Core.DeviceState.Interrupted || device.State == Core.DeviceState.Warning);
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            // Without a "device" parameter, the earlier list stays in place.
            if (parameters.TryGetValue("device", out Device device))
            {
                // Reverse turns the provider's sequence around before projecting, so the last
                // recorded state becomes the first row. ToList fixes the result, so the provider's
                // sequence is not enumerated again each time the list is read.
                DeviceEvents = _deviceHistoryProvider.GetDeviceHistory(device).Reverse()
                    .Select(state => new DeviceEventViewModel(_statusUiRepresentation.StatusImageSource(state), _statusUiRepresentation.StatusText(state), state.Timestamp, state))
                    .ToList();
            }
        }
    }

    /// <summary>
    /// One recorded state of a device.
    /// </summary>
    public class DeviceEventViewModel
    {
        /// <summary>
        /// FullState keeps the whole recorded device state, so a row can be handed on as the
        /// "device" the detail page expects.
        /// </summary>
        public DeviceEventViewModel(string image, string message, DateTime timestamp, Device fullState)
        {
            Image = image;
            Message = message;
            Timestamp = timestamp;
            FullState = fullState;
        }

        public string Image { get; }
        public string Message { get; }
        public DateTime Timestamp { get; }
        public Device FullState { get; }
    }
}
