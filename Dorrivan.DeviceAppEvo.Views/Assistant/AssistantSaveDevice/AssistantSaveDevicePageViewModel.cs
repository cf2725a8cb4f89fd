/*
 * Backs the assistant step that saves a device collected in earlier steps. The device arrives as a
 * DeviceToAddViewModel under the navigation key "device". Next raises SaveDevice, and the
 * subscriber reports back through the ISaveDeviceViewModel methods. If data validation fails, a
 * localized error is shown. If the connection check fails, ForceSaveDevice is raised. After a
 * successful save, a toast is shown and the flow either leaves the assistant in AddDevices mode or
 * moves to the added-devices overview. OnNavigatedTo replaces Device whenever a navigation brings
 * a device under that key, as can happen after editing the designation.
 */
namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantSaveDevice
{
    using System;

    using Acr.UserDialogs;

    using Dorrivan.DeviceAppEvo.Devices.Contracts;
    using Dorrivan.DeviceAppEvo.MVVM;
    using Dorrivan.DeviceAppEvo.Views.DeviceAdd;

    using Dorrivan.Libs.App.Globalization.Contracts;
    using Dorrivan.Libs.App.UserInterface.Contracts;

    using Prism.Navigation;

    using Xamarin.Forms;

    public class AssistantSaveDevicePageViewModel : ViewModelBase, IAssistantViewModel, ISaveDeviceViewModel
    {
        private readonly AssistantModeProvider _assistantModeProvider;
        private readonly IAssistantHelper _assistantHelper;

        private DeviceToAddViewModel _device;
        private string _errorMessage;

        public AssistantSaveDevicePageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs, AssistantModeProvider assistantModeProvider, IAssistantHelper assistantHelper) 
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _assistantModeProvider = assistantModeProvider;
            _assistantHelper = assistantHelper;

            // Subscribed in the constructor so that the first navigation to this page already
            // loads the device parameter.
            NavigatedTo += OnNavigatedTo;
        }
        
        public event Action<Core.Device> ValidateDevice;
        public event Action<Core.Device> SaveDevice;
        public event Action<Core.Device> ForceSaveDevice;
        
        public string Description => this["AssistantSaveDevicePage_Description"];
        public string NextCaption => this["Save"];
        public string PreviousCaption => this["Assistant_Previous"];

        public DeviceToAddViewModel Device
        {
            get => _device;
            set => SetProperty(ref _device, value);
        }
        
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public Command EditDeviceDesignationCommand { get; private set; }
        public bool IsNextVisible => true;
        public bool IsPreviousVisible => true;
        public Command NextCommand { get; private set; }
        public Command PreviousCommand { get; private set; }
        public string MainTitle => this["Assistant_Title"];
        public string Title => this["AssistantSaveDevicePage_Title"];

        public void ValidateDeviceDataFailed(DeviceValidationError deviceValidationError)
        {
            // The enum value's name builds the resource key. For example, a value named Foo looks
            // up DeviceValidationError_Foo, so each enum member calls for a matching string.
            ErrorMessage = this[$"DeviceValidationError_{deviceValidationError}"];
        }
        
        public void ValidateDeviceConnectionFailed(Core.Device device)
        {
            // Raises the event with Device.Device, the device this view model holds, rather than
            // with the argument passed in.
            ForceSaveDevice?.Invoke(Device.Device);
        }

        public void ValidatedDeviceSuccessfully(Core.Device device)
        {
            // Nothing to do
        }

        public void SavedDeviceSuccessfully(Core.Device device)
        {
            UserDialogs.Toast(this["AddedDeviceSuccessfully"], TimeSpan.FromSeconds(2));

            // In AddDevices mode the assistant closes after this one device. Otherwise ../../ goes
            // back two pages, removing this page and the one before it, and then opens the
            // overview.
            if (_assistantModeProvider.AssistantMode == AssistantMode.AddDevices)
            {
                _assistantHelper.LeaveAssistant();
            }
            else
            {
                NavigateAsync("../../AssistantAddedDevicesOverviewPage");
            }
        }

        protected override void InitializeCommands()
        {
            NextCommand = new Command(OnNext);
            PreviousCommand = new Command(OnPrevious);

            EditDeviceDesignationCommand = new Command(OnEditDeviceDesignation);
        }

        private void OnEditDeviceDesignation()
        {
            string navigationPath = "AssistantEditDeviceDesignationPage";
            NavigationParameters navigationParameters = new NavigationParameters();

            // Sends Device.Copy() rather than Device itself. The edited result replaces Device
            // only if it comes back under the device key through OnNavigatedTo.
            navigationParameters.Add("device", Device.Copy());
            NavigateAsync(navigationPath, navigationParameters);
        }

        private void OnNext()
        {
            // Reads Device.Device, so it depends on OnNavigatedTo having set Device first. The
            // result arrives later through the validation and save callback methods.
            InvokeSaveDevice(Device.Device);
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }

        private void OnNavigatedTo(INavigationParameters parameters)
        {
            // When a navigation carries no device, for example a plain return to this page, the
            // current Device is kept.
            var device = parameters.GetValue<DeviceToAddViewModel>("device");

            if (device != null)
            {
                // Setting null first makes SetProperty see a change even if the same instance
                // comes back, so the bindings refresh.
                Device = null;
                Device = device;
            }
        }

        private void InvokeSaveDevice(Core.Device device)
        {
            SaveDevice?.Invoke(device);
        }
    }
}
