/*
 * Keeps a collection of device rows and the flags that choose between the list, the empty view and
 * neither. Each arrival requests that the app stay awake, raises LoadDevices and, on the first
 * launch, opens the assistant; leaving releases the keep-awake request. Loaded devices replace the
 * whole collection. Later status updates are matched by serial number and swapped into existing
 * rows. Ending a reorder raises PersistDeviceOrder with the devices in their new order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Views.Assistant;
using Dorrivan.DeviceAppEvo.Views.Dialogs;
using Dorrivan.DeviceAppEvo.Views.Support;
using Dorrivan.Libs.App.Configuration.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.Devices
{
    /// <summary>
    /// The list of the user's devices with their live status. Loading, deleting and storing the
    /// order are raised as events; the handlers answer through OnLoadedDevices, OnDeletedDevice
    /// and OnUpdatedDevice. On the first launch it opens the setup assistant.
    /// </summary>
    public class DevicesPageViewModel : UpdatedDevicesViewModel, ILoadDevicesViewModel, IDeleteDeviceViewModel, IWifiViewModel, IKeepAwakeViewmodel, IUpdateOnResume
    {
        private readonly IStatusUiRepresentation _statusUiRepresentation;
        private readonly IDeviceTypeMapper _deviceTypeMapper;
        private readonly IConfigDictionary<string> _deviceImagesDictionary;
        private readonly IDialogs _dialogs;
        private readonly AssistantModeProvider _assistantModeProvider;
        private readonly IAssistantPageProvider _assistantPageProvider;
        private readonly ISettingsRepository _settingsRepository;
        /// <summary>
        /// Starts as an empty collection rather than null, so ShowDeviceList and ShowEmptyList can
        /// call Any before the first load.
        /// </summary>
        private OrderableObservableCollection<DeviceViewModel> _devices = new OrderableObservableCollection<DeviceViewModel>(new DeviceViewModel[0]);
        /// <summary>
        /// False until the first load answers. While it is false, both list flags are false, so
        /// neither the list nor the empty view shows.
        /// </summary>
        private bool _hasFinishedLoadingDevices;
        private bool _isInListEditMode;
        private bool _wifiAvailable = true;

        public DevicesPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs,
            IStatusUiRepresentation statusUiRepresentation, IDeviceTypeMapper deviceTypeMapper,
            [Unity.Dependency("DeviceImagesDictionary")] IConfigDictionary<string> deviceImagesDictionary, IDialogs dialogs,
            AssistantModeProvider assistantModeProvider, IAssistantPageProvider assistantPageProvider, ISettingsRepository settingsRepository)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _statusUiRepresentation = statusUiRepresentation;
            _deviceTypeMapper = deviceTypeMapper;
            _deviceImagesDictionary = deviceImagesDictionary;
            _dialogs = dialogs;
            _assistantModeProvider = assistantModeProvider;
            _assistantPageProvider = assistantPageProvider;
            _settingsRepository = settingsRepository;

            NavigatedTo += OnNavigatedTo;
            NavigatedFrom += OnNavigatedFrom;
        }

        public event Action LoadDevices;
        public event Action<Device> DeleteDevice;
        public event Action<List<Device>> PersistDeviceOrder;
        public event Action RequestKeepAppAwake;
        public event Action ReleaseKeepAppAwake;

        public Command AddDeviceCommand { get; private set; }
        public Command DeviceSelectedCommand { get; private set; }
        public Command EditDeviceCommand { get; private set; }
        public Command DeleteDeviceCommand { get; private set; }
        public Command StartListEditCommand { get; private set; }
        public Command EndListEditCommand { get; private set; }

        public OrderableObservableCollection<DeviceViewModel> Devices
        {
            get => _devices;
            // SetProperty runs the callback only when the value actually changes, so replacing the
            // collection refreshes both visibility flags.
            private set => SetProperty(ref _devices, value, RaiseListVisibility);
        }

        public bool HasFinishedLoadingDevices
        {
            get => _hasFinishedLoadingDevices;
            private set => SetProperty(ref _hasFinishedLoadingDevices, value, RaiseListVisibility);
        }

        /// <summary>
        /// For example, after loading zero devices ShowEmptyList is true and ShowDeviceList false;
        /// with one device it is the reverse.
        /// </summary>
        public bool ShowDeviceList => HasFinishedLoadingDevices && Devices.Any();

        public bool ShowEmptyList => HasFinishedLoadingDevices && !Devices.Any();

        /// <summary>
        /// While the list is reordered, the side menu's swipe gesture would take the drags.
        /// </summary>
        public bool IsInListEditMode
        {
            get => _isInListEditMode;
            // The callback also raises DisableMasterDetailPageGestures. That property has no field
            // of its own and would otherwise never notify.
            private set => SetProperty(ref _isInListEditMode, value, () => RaisePropertyChanged(nameof(DisableMasterDetailPageGestures)));
        }

        public bool DisableMasterDetailPageGestures => IsInListEditMode;

        public bool WifiAvailable
        {
            get => _wifiAvailable;
            set => SetProperty(ref _wifiAvailable, value);
        }

        public void OnLoadedDevices(IEnumerable<Device> devices)
        {
            // Builds fresh rows for every loaded device and drops the previous rows.
            Devices = new OrderableObservableCollection<DeviceViewModel>(devices.Select(CreateDeviceViewModel));
            // This is set after the new rows are in place, so when it turns true the flags already
            // see the loaded list.
            HasFinishedLoadingDevices = true;
        }

        public void OnDeletedDevice()
        {
            // A deletion reloads the whole list through LoadDevices rather than removing the row
            // here.
            Update();
        }

        /// <summary>
        /// Updates arrive from a timer thread; the row of the device with the same serial number
        /// takes the new state on the main thread.
        /// </summary>
        public override void OnUpdatedDevice(Device device)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // A device that has no row in the list, for example one deleted in the meantime,
                // is ignored.
                var row = Devices.FirstOrDefault(d => d.Device.SerialNumber == device.SerialNumber);
                if (row != null)
                {
                    // Only the row's Device is replaced; the collection keeps its rows and their
                    // order.
                    row.Device = device;
                }
            });
        }

        public void Update()
        {
            LoadDevices?.Invoke();
        }

        protected override void InitializeCommands()
        {
            AddDeviceCommand = new Command(OnAddDevice);
            // The parameter keys differ in case: ProgramStatusPage gets "device", while
            // EditDevicePage gets "Device".
            DeviceSelectedCommand = new Command<DeviceViewModel>(d => NavigateAsync("ProgramStatusPage", new NavigationParameters { { "device", d.Device } }));
            EditDeviceCommand = new Command<DeviceViewModel>(d => NavigateAsync("EditDevicePage", new NavigationParameters { { "Device", d.Device } }));
            DeleteDeviceCommand = new Command<DeviceViewModel>(OnDeleteDevice);
            StartListEditCommand = new Command(() => IsInListEditMode = true);
            EndListEditCommand = new Command(OnEndListEdit);
        }

        private DeviceViewModel CreateDeviceViewModel(Device device)
        {
            // The status image, status text and type name are passed as functions of a device. The
            // row can then work them out again for whatever device it holds later.
            return new DeviceViewModel(device, _statusUiRepresentation.StatusImageSource, _statusUiRepresentation.StatusText,
                d => _deviceTypeMapper.GetMappingByShorthand(d.TypeShorthand).FullTypeName)
            {
                DeviceImageSource = _deviceImagesDictionary[device.TypeShorthand]
            };
        }

        private void RaiseListVisibility()
        {
            RaisePropertyChanged(nameof(ShowDeviceList));
            RaisePropertyChanged(nameof(ShowEmptyList));
        }

        private void OnAddDevice()
        {
            _assistantModeProvider.AssistantMode = AssistantMode.AddDevices;
            NavigateAsync("AssistantWelcomePage");
        }

        private async void OnDeleteDevice(DeviceViewModel device)
        {
            // The method is async void, so the command returns before the user answers.
            // DeleteDevice is raised only on confirmation, and the list reloads once
            // OnDeletedDevice is called.
            if (await _dialogs.ConfirmDeviceDeletionAsync(device.DeviceName))
            {
                DeleteDevice?.Invoke(device.Device);
            }
        }

        private void OnEndListEdit()
        {
            // Edit mode ends first, which re-enables the side menu gestures. Then the current row
            // order is handed on as a plain list of devices.
            IsInListEditMode = false;
            PersistDeviceOrder?.Invoke(Devices.Select(d => d.Device).ToList());
        }

        private async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Keep-awake is requested on every arrival and released again in OnNavigatedFrom when
            // the page is left.
            RequestKeepAppAwake?.Invoke();
            Update();

            // The first launch opens the assistant once: the flag is cleared as it starts.
            var settings = _settingsRepository.LoadSettings();
            if (settings.IsFirstLaunch)
            {
                // The flag is saved before the navigation is awaited. A later arrival, including
                // the return from the assistant, then finds it false and does not open the
                // assistant again.
                settings.IsFirstLaunch = false;
                _settingsRepository.SaveSettings(settings);
                _assistantModeProvider.AssistantMode = AssistantMode.Full;
                await NavigateAsync(await _assistantPageProvider.GetStartPageAsync());
            }

            // A "Restored" parameter, checked after any assistant navigation, adds a toast that
            // confirms the restore.
            if (parameters.ContainsKey("Restored"))
            {
                await UserDialogs.ToastDelayed(this["RestoreSuccessful"]);
            }
        }

        private void OnNavigatedFrom(INavigationParameters parameters)
        {
            ReleaseKeepAppAwake?.Invoke();
        }
    }
}
