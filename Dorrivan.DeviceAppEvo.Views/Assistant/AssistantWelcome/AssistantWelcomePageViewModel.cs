/*
 * Backs the welcome step of the device setup assistant. It shows how many devices are available,
 * reads that count from the device communication service, and refreshes it whenever that service
 * reports retrieved devices or a failed discovery. Cyclic device discovery runs while the page is
 * shown and stops when the user leaves it. When the page is entered, a navigation parameter and
 * the current assistant mode decide whether a Previous or a Skip button appears. Commands send the
 * user on to manual entry, search, IP address entry or contact selection.
 */
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Reactive.Linq;
using Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantWelcome
{
    public class AssistantWelcomePageViewModel : ViewModelBase, IAssistantViewModel, IWifiViewModel
    {
        private readonly IDeviceCommunicationService _deviceCommunicationService;
        private readonly IDeviceDiscoverer _deviceDiscoverer;
        private readonly AssistantModeProvider _assistantModeProvider;
        private readonly IAssistantHelper _assistantHelper;
        private readonly IPermissionChecker _contactsPermissionChecker;

        private bool _isPreviousVisible;
        private int _numberOfAvailableDevices;
        private bool _isNextVisible;
        private bool _wifiAvailable;

        /// <summary>
        /// The named Unity dependency selects the "ContactsPermissionChecker" registration of
        /// IPermissionChecker. The event handlers are attached before the first UpdateBadgeText
        /// call, and discovery is started right away as well as on every later NavigatedTo.
        /// </summary>
        public AssistantWelcomePageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
            [Unity.Dependency("ContactsPermissionChecker")] IPermissionChecker contactsPermissionChecker, 
            IDeviceCommunicationService deviceCommunicationService, IDeviceDiscoverer deviceDiscoverer,
            AssistantModeProvider assistantModeProvider, IAssistantHelper assistantHelper)
            : base(navigationService, stringLocalizer)
        {
            _contactsPermissionChecker = contactsPermissionChecker;
            _deviceCommunicationService = deviceCommunicationService;
            _deviceDiscoverer = deviceDiscoverer;
            _assistantModeProvider = assistantModeProvider;
            _assistantHelper = assistantHelper;

            // Success and failure both trigger a fresh count, so the badge also follows what the
            // service returns after a failed discovery.
            deviceCommunicationService.AvailableDevicesRetrieved += UpdateBadgeText;
            deviceCommunicationService.DeviceDiscoveryFailed += UpdateBadgeText;
            UpdateBadgeText();
            _deviceDiscoverer.StartCyclicDeviceDiscovery();

            NavigatingTo += OnNavigatingTo;
            NavigatedTo += OnNavigatedTo;
            NavigatedFrom += OnNavigatedFrom;
        }

        /// <summary>
        /// Captions and titles are looked up by resource key through the base class indexer.
        /// </summary>
        public string Description => this["AssistantWelcomePage_Description"];
        public Command EnterDeviceIpAddressCommand { get; private set; }
        public bool IsNextVisible
        {
            get => _isNextVisible;
            private set => SetProperty(ref _isNextVisible, value);
        }

        public bool IsPreviousVisible
        {
            get => _isPreviousVisible;
            private set => SetProperty(ref _isPreviousVisible, value);
        }

        public string NextCaption => this["Assistant_Skip"];
        public Command NextCommand { get; private set; }

        public int NumberOfAvailableDevices
        {
            get => _numberOfAvailableDevices;
            set => SetProperty(ref _numberOfAvailableDevices, value);
        }

        public string PreviousCaption => this["Assistant_Previous"];
        public Command PreviousCommand { get; private set; }
        public Command AddDeviceManuallyCommand { get; private set; }
        public Command SearchDeviceCommand { get; private set; }
        public string MainTitle => this["Assistant_Title"];
        public string Title => this["AssistantWelcomePage_Title"];

        public bool WifiAvailable
        {
            get => _wifiAvailable;
            set => SetProperty(ref _wifiAvailable, value);
        }

        /// <summary>
        /// Binds each command to its handler method.
        /// </summary>
        protected override void InitializeCommands()
        {
            PreviousCommand = new Command(OnPrevious);
            NextCommand = new Command(OnNext);
            SearchDeviceCommand = new Command(OnSearchDevice);
            AddDeviceManuallyCommand = new Command(OnAddDeviceManually);
            EnterDeviceIpAddressCommand = new Command(OnEnterDeviceIpAddress);
        }

        private void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Stops discovery when leaving this page. OnNavigatedTo starts it again on return.
            _deviceDiscoverer.StopCyclicDeviceDiscovery();
        }

        private void OnNavigatedTo(INavigationParameters obj)
        {
            _deviceDiscoverer.StartCyclicDeviceDiscovery();
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            // When the key is absent, the out variable keeps its default of false. For example,
            // with no key and a mode other than AddDevices, IsPreviousVisible is false and
            // IsNextVisible is true, so only Skip is shown.
            parameters.TryGetValue("returnToDevicesOverview", out bool returnToDevicesOverview);

            IsPreviousVisible = returnToDevicesOverview || _assistantModeProvider.AssistantMode == AssistantMode.AddDevices;
            // Exactly one of the two buttons is visible at any time.
            IsNextVisible = !IsPreviousVisible;
        }

        private void OnEnterDeviceIpAddress()
        {
            NavigateAsync("AssistantEnterIpAddressPage");
        }

        private void OnNext()
        {
            // If contacts permission is already granted, the permission request page is skipped.
            NavigateAsync(_contactsPermissionChecker.HasPermission
                ? "AssistantSelectServiceContactPage"
                : "AssistantRequestContactsPermissionPage");
        }

        private void OnPrevious()
        {
            // Only in AddDevices mode does the assistant helper get told that the assistant is
            // being left before going back.
            if (_assistantModeProvider.AssistantMode == AssistantMode.AddDevices)
            {
                _assistantHelper.LeavingAssistant();
            }

            GoBackAsync();
        }

        private void OnAddDeviceManually()
        {
            NavigateAsync("AssistantAddDeviceManuallyPage");
        }

        private void OnSearchDevice()
        {
            NavigateAsync("AssistantSearchDevicePage");
        }

        /// <summary>
        /// This is async void so it can serve as a parameterless event handler. The badge shows the
        /// length of the returned array, so an empty array shows zero.
        /// </summary>
        private async void UpdateBadgeText()
        {
            var availableDevices = await _deviceCommunicationService.GetAvailableDevicesAsync();
            NumberOfAvailableDevices = availableDevices.Length;
        }
    }
}
