/*
 * Drives the assistant step that searches for devices. Navigating to the page first marks it as
 * connecting. Once it is shown, it starts cyclic discovery, subscribes to the communication
 * service's two events and loads the list of available devices. Navigating away stops discovery
 * and unsubscribes. Each event refreshes the list and updates the flags IsConnecting, IsConnected,
 * IsConnectedWithoutDevices and ShowDevicesList, which the view binds to. Selecting a device
 * navigates to the save page with that device as the "device" parameter. Other commands lead to
 * manual add, to the MELAview pages or toggle a help detail.
 */
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.DeviceAdd;
using Dorrivan.DeviceAppEvo.Extensions;

using Prism.Navigation;

using Dorrivan.Libs.App.Globalization.Contracts;

using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using System.Threading.Tasks;


namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantSearchDevice
{
    public class AssistantSearchDevicePageViewModel : ViewModelBase, IAssistantViewModel
    {
        #region Fields

        private readonly IStringLocalizer _stringLocalizer;
        private readonly IDeviceCommunicationService _deviceCommunicationService;
        private readonly IDeviceDiscoverer _deviceDiscoverer;
        private readonly ISettingsRepository _settingsRepository;
        private readonly DeviceToAddViewModelFactory _deviceViewModelFactory;
        private IEnumerable<DeviceToAddViewModel> _devices;
        private bool _isConnecting;
        private bool _isConnected;
        private bool _isConnectedWithoutDevices;
        private bool _showDevicesList;
        private bool _showMelatraceHelpDetail;
        private string _toggleDetailText;

        #endregion


        #region Constructors

        public AssistantSearchDevicePageViewModel(
                INavigationService navigationService,
                IStringLocalizer stringLocalizer,
                IDeviceCommunicationService deviceCommunicationService,
                DeviceToAddViewModelFactory deviceViewModelFactory,
                IDeviceDiscoverer deviceDiscoverer,
                IUserDialogs userDialogs,
                ISettingsRepository settingsRepository
                )
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _stringLocalizer = stringLocalizer;
            _deviceCommunicationService = deviceCommunicationService;
            _deviceViewModelFactory = deviceViewModelFactory;
            _deviceDiscoverer = deviceDiscoverer;
            _settingsRepository = settingsRepository;

            NavigatedFrom += OnNavigatedFrom;
            NavigatingTo += OnNavigatingTo;
            NavigatedTo += OnNavigatedTo;
        }

        #endregion


        #region Public Properties

        public Command AddDeviceManuallyCommand { get; private set; }
        public Command ConnectMelaviewManuallyCommand { get; private set; }
        public Command ToggleDetailCommand { get; private set; }

        public string Description { get => this["AssistantSearchDevicePage_Description"]; }

        public IEnumerable<DeviceToAddViewModel> Devices
        {
            get => _devices;
            set => SetProperty(ref _devices, value);
        }

        public Command DeviceSelectedCommand { get; private set; }

        public bool IsConnecting { get => _isConnecting;
            set => SetProperty(ref _isConnecting, value);
        }
        public bool IsConnected { get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public bool IsConnectedWithoutDevices { get => _isConnectedWithoutDevices;
            private set => SetProperty(ref _isConnectedWithoutDevices, value);
        }

        public bool IsNextVisible => false;
        public bool IsPreviousVisible => true;
        public string NextCaption => string.Empty;
        public Command NextCommand { get; private set; }

        public string PreviousCaption { get => this["Assistant_Previous"]; }
        public Command PreviousCommand { get; private set; }

        public bool ShowDevicesList { get => _showDevicesList;
            set => SetProperty(ref _showDevicesList, value);
        }

        public bool ShowMelatraceHelpDetail { get => _showMelatraceHelpDetail;
            set => SetProperty(ref _showMelatraceHelpDetail, value);
        }

        public string ToggleDetailText { get => _toggleDetailText;
            set => SetProperty(ref _toggleDetailText, value);
        }

        public string MainTitle { get => this["Assistant_Title"]; }

        public string Title  { get => this["AssistantSearchDevicePage_Title"]; }

        #endregion


        #region Private Properties

        /// <summary>
        /// When the "DisableMelaviewConnectivityHelp" setting is true, this goes straight to the
        /// mode page. Otherwise it opens the help page with a type query parameter.
        /// </summary>
        String ConnectMelaviewManuallyPage =>
            _settingsRepository.GetValue<bool>("DisableMelaviewConnectivityHelp")
            ? "AssistantConnectMelaviewModePage"
            : "AssistantAddDeviceHelpPage?type=MELAview";

        #endregion

        protected override void InitializeCommands()
        {
            NextCommand = new Command(() => { });
            PreviousCommand = new Command(OnPrevious);
            DeviceSelectedCommand = new Command<DeviceToAddViewModel>(OnDeviceSelected);
            ToggleDetailCommand = new Command(OnToggleDetail);
            AddDeviceManuallyCommand = new Command(OnAddDeviceManually);
            ConnectMelaviewManuallyCommand = new Command(OnConnectMelaviewManually);
        }

        #region Event Handling

        /// <summary>
        /// Update is started without being awaited. The connection flags change at once and the
        /// list refreshes afterwards.
        /// </summary>
        private void DeviceCommunicationService_OnAvailableDevicesRetrieved()
        {
            IsConnecting = false;
            IsConnected = true;
            Update();
        }

        /// <summary>
        /// This handler is async void. It reloads the list before clearing the connection flags, so
        /// the list stays visible if the service still returns devices.
        /// </summary>
        private async void DeviceCommunicationService_OnDeviceDiscoveryFailed()
        {
            await UpdateDevicesAsync();

            IsConnecting = false;
            IsConnected = false;
            IsConnectedWithoutDevices = false;
            // Devices is not null here, because UpdateDevicesAsync has just assigned an array.
            ShowDevicesList = Devices.Any();
        }

        private void OnAddDeviceManually()
        {
            NavigateAsync($"../AssistantAddDeviceManuallyPage");
        }

        private void OnConnectMelaviewManually()
        {
            NavigateAsync(ConnectMelaviewManuallyPage);
        }

        /// <summary>
        /// The device view model goes under the "device" key, the same key the QR scanning view
        /// model uses for the save page.
        /// </summary>
        private void OnDeviceSelected(DeviceToAddViewModel device)
        {
            String nextPage = "../AssistantSaveDevicePage";

            var parameters = new NavigationParameters
            {
                { "device", device }
            };

            NavigateAsync(nextPage, parameters);
        }

        #region Navigation

        /// <summary>
        /// This mirrors OnNavigatedTo. Stopping discovery and removing the handlers means no list
        /// updates arrive while the page is off screen.
        /// </summary>
        private void OnNavigatedFrom(INavigationParameters parameters)
        {
            _deviceDiscoverer.StopCyclicDeviceDiscovery();

            _deviceCommunicationService.AvailableDevicesRetrieved -= DeviceCommunicationService_OnAvailableDevicesRetrieved;
            _deviceCommunicationService.DeviceDiscoveryFailed -= DeviceCommunicationService_OnDeviceDiscoveryFailed;
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            // Runs before the page appears, so the view shows the connecting state right away.
            IsConnecting = true;
        }

        private async void OnNavigatedTo(INavigationParameters parameters)
        {
            _deviceDiscoverer.StartCyclicDeviceDiscovery();

            _deviceCommunicationService.AvailableDevicesRetrieved += DeviceCommunicationService_OnAvailableDevicesRetrieved;
            // Subscriptions are added on every navigation to the page and removed in
            // OnNavigatedFrom, which keeps one pair per visit.
            _deviceCommunicationService.DeviceDiscoveryFailed += DeviceCommunicationService_OnDeviceDiscoveryFailed;

            // Update reads IsConnected before it is recomputed below, so IsConnectedWithoutDevices
            // uses the value from the previous state.
            await Update();

            // After Update, Devices is an array, so IsConnected becomes "any device found". The ??
            // fallback only applies if Devices were null. With 0 devices, IsConnected is false and
            // IsConnecting becomes true.
            IsConnected = Devices?.Any() ?? IsConnected;
            IsConnecting = !IsConnected;
        }

        private async Task Update()
        {
            await UpdateDevicesAsync();

            // This is true only when a connection was reported but the list is empty. That lets
            // the view tell "connected, nothing found" apart from "still searching".
            IsConnectedWithoutDevices = IsConnected && Devices.Any() == false;
            SetToggleDetailText();
            ShowDevicesList = Devices.Any();
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }

        private void OnToggleDetail()
        {
            ShowMelatraceHelpDetail = !ShowMelatraceHelpDetail;
            SetToggleDetailText();
        }

        private void SetToggleDetailText()
        {
            // The caption shows the action, not the state: when details are shown it offers
            // "HideDetails".
            ToggleDetailText = _stringLocalizer.GetString(ShowMelatraceHelpDetail? "HideDetails" : "ShowDetails");
        }

        #endregion

        /// <summary>
        /// Each call replaces the whole list with fresh view models from the factory. Earlier
        /// instances are dropped, and the view is notified through SetProperty.
        /// </summary>
        private async Task UpdateDevicesAsync()
        {
            var resultDevices = await _deviceCommunicationService.GetAvailableDevicesAsync();
            // ToArray materializes the list, so the repeated Any() checks do not run the factory
            // again.
            Devices = resultDevices.Select(d => _deviceViewModelFactory.CreateFromDevice(d)).ToArray();
        }

        #endregion
    }
}
