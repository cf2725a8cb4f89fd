/*
 * A device arrives through navigation. The factory builds a status view for its state, and the
 * device is pushed into that view's IDeviceStatusViewModel binding context. Device updates from
 * the base class are filtered by serial number and applied on the main thread. The view is rebuilt
 * only when the state changes; otherwise the existing view model just receives the newer device.
 * The commands pass the currently shown device on to the detail pages. The factory's view must
 * have a BindingContext that implements IDeviceStatusViewModel, or the cast in ShowDevice throws.
 */
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus
{
    /// <summary>
    /// The live program status of the device given as "device", in the view that its state calls
    /// for; a new state brings a new view. From here the device's information, history and
    /// settings open.
    /// </summary>
    public class ProgramStatusPageViewModel : UpdatedDevicesViewModel
    {
        private readonly IProgramStatusViewFactory _programStatusViewFactory;
        private Device _device;
        private View _statusView;

        public ProgramStatusPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IProgramStatusViewFactory programStatusViewFactory)
            : base(navigationService, stringLocalizer)
        {
            _programStatusViewFactory = programStatusViewFactory;
            // Subscribed in the constructor, so the first navigation to the page already shows its
            // device.
            NavigatedTo += OnNavigatedTo;
        }

        /// <summary>
        /// Null until a device has been shown.
        /// </summary>
        public string Designation => _device?.Designation;

        public View StatusView
        {
            get => _statusView;
            private set => SetProperty(ref _statusView, value);
        }

        public Command ShowDeviceStatusCommand { get; private set; }
        public Command ShowDeviceHistoryCommand { get; private set; }
        public Command EditDeviceCommand { get; private set; }

        public override void OnUpdatedDevice(Device device)
        {
            // Updates for any other device are ignored.
            if (device.SerialNumber == _device?.SerialNumber)
            {
                // ShowDevice replaces StatusView and its bindings, so the work is moved onto the
                // UI thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ShowDevice(device));
            }
        }

        protected override void InitializeCommands()
        {
            ShowDeviceStatusCommand = new Command(() => NavigateAsync("DeviceStatusPage", new NavigationParameters { { "device", _device } }));
            ShowDeviceHistoryCommand = new Command(() => NavigateAsync("DeviceHistoryPage", new NavigationParameters { { "device", _device } }));
            // The edit page receives the device under "Device", while the status and history pages
            // use "device".
            EditDeviceCommand = new Command(() => NavigateAsync("EditDevicePage", new NavigationParameters { { "Device", _device } }));
        }

        /// <summary>
        /// The device comes as "device" from the list and as "Device" back from editing it.
        /// </summary>
        private void OnNavigatedTo(INavigationParameters parameters)
        {
            // The lowercase key is tried first, so it wins if both keys are present.
            if (parameters.TryGetValue("device", out Device device) || parameters.TryGetValue("Device", out device))
            {
                ShowDevice(device);
            }
        }

        private void ShowDevice(Device device)
        {
            // On the first call StatusView is null, and the short-circuit keeps the null _device
            // from being read. Later, an update in the same state reuses the view.
            if (StatusView == null || device.State != _device.State)
            {
                StatusView = _programStatusViewFactory.CreateViewForProgramStatus(device);
            }

            // Assigned only after the state comparison, which needs the previously shown device.
            _device = device;
            ((IDeviceStatusViewModel)StatusView.BindingContext).Device = device;
            RaisePropertyChanged(nameof(Designation));
        }
    }
}
