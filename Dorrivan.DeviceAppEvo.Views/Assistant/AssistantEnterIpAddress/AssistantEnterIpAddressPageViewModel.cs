/*
 * Backs the assistant step where the user types a device address and starts a connection. Next
 * shows a cancellable loading dialog, clears any old error and raises ConnectDevice with the typed
 * address. The outcome arrives through OnDeviceConnectedSuccessfully or OnDeviceError, and each of
 * them closes the dialog. Cancelling the dialog sets a flag and raises CancelRequest, so an error
 * that follows for that attempt shows as an empty message.
 */
using System;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.DeviceAdd;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;


namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantEnterIpAddress
{
    public class AssistantEnterIpAddressPageViewModel : ViewModelBase, IAssistantViewModel, IConnectDeviceViewModel
    {
        private readonly DeviceToAddViewModelFactory _deviceViewModelFactory;
        private String _address;
        private String _errorMessage;
        /// <summary>
        /// Holds the dialog opened by the latest Next. It stays null until the first Next, which is
        /// why the outcome callbacks dispose it with ?.
        /// </summary>
        private IProgressDialog _loadingDialog;
        /// <summary>
        /// Marks the current attempt as cancelled by the user. OnNext resets it on each new
        /// attempt, so an earlier cancel cannot hide a later error.
        /// </summary>
        private Boolean _lastRequestWasCancelled;


        public AssistantEnterIpAddressPageViewModel(INavigationService navigationService,
                                                    IStringLocalizer stringLocalizer,
                                                    DeviceToAddViewModelFactory deviceViewModelFactory,
                                                    IUserDialogs userDialogs)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _deviceViewModelFactory = deviceViewModelFactory;
        }


        public event Action<String> ConnectDevice;

        public event Action CancelRequest;

        public event Action<String> QrCodeScanned;

        public String Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        public String Description
        {
            get { return this["AssistantEnterIpAddressPage_Description"]; }
        }

        public String ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        public Boolean IsNextVisible
        {
            get { return true; }
        }

        public Boolean IsPreviousVisible
        {
            get { return true; }
        }

        public String NextCaption
        {
            get { return this["Connect"]; }
        }

        public Command NextCommand { get; private set; }

        public String PreviousCaption
        {
            get { return this["Assistant_Previous"]; }
        }

        public Command PreviousCommand { get; private set; }

        public String MainTitle
        {
            get { return this["Assistant_Title"]; }
        }

        public String Title
        {
            get { return this["AssistantEnterIpAddressPage_Title"]; }
        }


        public void OnDeviceConnectedSuccessfully(Device device)
        {
            _loadingDialog?.Dispose();
            // Wraps the connected device through the factory and hands it to the save page under
            // the "device" key.
            NavigateAsync("../AssistantSaveDevicePage", new NavigationParameters { { "device", _deviceViewModelFactory.CreateFromDevice(device) } });
        }

        public void OnDeviceError(DeviceError error)
        {
            _loadingDialog?.Dispose();
            // The resource key is "DeviceError_" followed by the enum value's name. A cancelled
            // attempt clears the message instead of showing it.
            ErrorMessage = _lastRequestWasCancelled ? String.Empty : this[$"DeviceError_{error}"];
        }

        protected override void InitializeCommands()
        {
            NextCommand = new Command(OnNext);
            PreviousCommand = new Command(OnPrevious);
        }
        
        /// <summary>
        /// Passes the current Address unchanged, so it may be null or empty because nothing is
        /// validated here.
        /// </summary>
        protected virtual void OnConnectDeviceClicked()
        {
            ConnectDevice?.Invoke(Address);
        }

        private void OnNext()
        {
            _lastRequestWasCancelled = false;
            // The dialog's cancel button calls Cancel. The flag is reset before the dialog opens
            // and the error is cleared before the event is raised, so the old message disappears
            // while the new request runs.
            _loadingDialog = UserDialogs.Loading(this["Loading"], Cancel, this["Cancel"], true, MaskType.Black);
            ErrorMessage = String.Empty;
            OnConnectDeviceClicked();
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }

        private void Cancel()
        {
            _lastRequestWasCancelled = true;
            InvokeCancelRequest();
        }

        private void InvokeCancelRequest()
        {
            CancelRequest?.Invoke();
        }
    }
}
