/*
 * Drives the assistant page that lists the devices already added. Each time the page is navigated
 * to, it reloads every device from the repository and wraps each one in a view model for display.
 * The back command navigates to the welcome page with a flag saying whether any device is stored.
 * The done command moves on to choosing a service contact, or first to a contacts-permission
 * request when that permission is missing.
 */
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.DeviceAdd;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Navigation;
using System.Linq;
using Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddedDevicesOverview
{
    class AssistantAddedDevicesOverviewPageViewModel : ViewModelBase, IAssistantViewModel
    {
        private readonly DeviceToAddViewModelFactory _deviceViewModelFactory;
        private readonly IPermissionChecker _contactsPermissionChecker;
        private readonly IDeviceRepository _deviceRepository;
        private DeviceToAddViewModel[] _devices;

        public AssistantAddedDevicesOverviewPageViewModel(INavigationService navigationService, 
                                                          IStringLocalizer stringLocalizer,
                                                          IDeviceRepository deviceRepository,
                                                          DeviceToAddViewModelFactory deviceViewModelFactory,
                                                          [Unity.Dependency("ContactsPermissionChecker")] IPermissionChecker contactsPermissionChecker) : base(navigationService, stringLocalizer)
        {
            _deviceRepository = deviceRepository;
            _deviceViewModelFactory = deviceViewModelFactory;
            _contactsPermissionChecker = contactsPermissionChecker;

            // Hooking the navigation event rebuilds the list on every arrival at the page, not
            // only once at construction.
            NavigatingTo += OnNavigatingTo;
        }

        public string Description => this["AssistantAddedDevicesOverviewPage_Description"];

        public DeviceToAddViewModel[] Devices
        {
            get => _devices;
            // SetProperty stores the new array and raises the change notification that bound views
            // use to refresh.
            set => SetProperty(ref _devices, value);
        }

        public bool IsNextVisible => true;

        public bool IsPreviousVisible => true;

        public string NextCaption => this["Assistant_Done"];

        public Command NextCommand { get; private set; }

        public string PreviousCaption => this["AssistantAddedDevicesOverviewPage_AddMore"];

        public Command PreviousCommand { get; private set; }

        public string MainTitle => this["Assistant_Title"];

        public string Title => this["AssistantAddedDevicesOverviewPage_Title"];

        protected override void InitializeCommands()
        {
            PreviousCommand = new Command(OnPrevious);
            NextCommand = new Command(OnNext);
        }

        private async void OnNavigatingTo(INavigationParameters parameters)
        {
            var devices = await _deviceRepository.GetAllDevicesAsync();
            // The whole array is replaced rather than changed in place, so each reload is seen by
            // bindings as a new Devices value.
            Devices = devices.Select(d => _deviceViewModelFactory.CreateFromDevice(d)).ToArray();
        }

        private async void OnPrevious()
        {
            // This reads the repository again instead of using Devices, so the flag reflects what
            // is stored at the moment of the tap.
            var devices = await _deviceRepository.GetAllDevicesAsync();
            var navigationParameter = new NavigationParameters();
            // Example: with zero stored devices the welcome page receives false under
            // returnToDevicesOverview; with one or more it receives true.
            navigationParameter.Add("returnToDevicesOverview", devices.Any());
            await NavigateAsync("AssistantWelcomePage", navigationParameter);
        }

        private void OnNext()
        {
            // Without contacts permission the user is sent to request it first; otherwise the flow
            // goes directly to contact selection.
            var pageName = _contactsPermissionChecker.HasPermission ? "AssistantSelectServiceContactPage" : "AssistantRequestContactsPermissionPage";
            NavigateAsync(pageName);
        }
    }
}
