/*
 * Backs the edit-device page by loading a device passed under the "Device" navigation key,
 * exposing its fields for editing, and handing save and delete work to outside handlers through
 * events. Handlers report back through the public result methods: ValidateDeviceDataFailed shows
 * field errors, ValidateDeviceConnectionFailed offers a forced save, SavedDeviceSuccessfully
 * navigates back with the saved device, and OnDeletedDevice returns to the root page. A loading
 * overlay is shown before each save event and hidden by whichever result method follows. The
 * _closing flag blocks new saves after a successful one until the page is navigated to again.
 */
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Configuration.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using Unity;
using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.EditDevice
{
    public class EditDevicePageViewModel : ViewModelBase, ISaveDeviceViewModel, IDeleteDeviceViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IConfigDictionary<string> _imageDictionary;
        private readonly IDeviceTypeMapper _deviceTypeMapper;
        private string _designation;
        private string _designationValidationError;
        private Device _device;
        private string _deviceImage;
        private string _deviceType;
        private string _ipAddress;
        private string _ipAddressValidationError;
        private string _newIpAddress;
        private string _serialNumber;

        /// <summary>
        /// Set once a save succeeds so that further Save taps do nothing; OnNavigatingTo clears it.
        /// </summary>
        private bool _closing;

        public EditDevicePageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs, [Unity.Dependency("DeviceImagesDictionary")] IConfigDictionary<string> imageDictionary, IDeviceTypeMapper deviceTypeMapper) : base(navigationService, stringLocalizer, userDialogs)
        {
            _navigationService = navigationService;
            _imageDictionary = imageDictionary;
            _deviceTypeMapper = deviceTypeMapper;
            // Subscribing here makes every navigation to the page reload the device from its
            // parameters.
            NavigatingTo += OnNavigatingTo;
        }

        public event Action<Device> ValidateDevice;

        public event Action<Device> SaveDevice;

        public event Action<Device> ForceSaveDevice;

        public event Action<Device> DeleteDevice;

        public Command DeleteCommand { get; private set; }

        public string Designation
        {
            get => _designation;
            set => SetProperty(ref _designation, value, nameof(Designation));
        }

        public string DesignationValidationError
        {
            get => _designationValidationError;
            set => SetProperty(ref _designationValidationError, value, nameof(DesignationValidationError));
        }

        public string DeviceImage
        {
            get => _deviceImage;
            set => SetProperty(ref _deviceImage, value, nameof(DeviceImage));
        }

        public string DeviceType
        {
            get => _deviceType;
            private set => SetProperty(ref _deviceType, value, nameof(DeviceType));
        }

        public string IpAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value, nameof(IpAddress));
        }

        public string IpAddressValidationError
        {
            get => _ipAddressValidationError;
            set => SetProperty(ref _ipAddressValidationError, value, nameof(IpAddressValidationError));
        }

        /// <summary>
        /// Editable address; IpAddress keeps the device's original value, and only this one is
        /// written into the device to save.
        /// </summary>
        public string NewIpAddress
        {
            get => _newIpAddress;
            set => SetProperty(ref _newIpAddress, value, nameof(NewIpAddress));
        }

        public bool NewIpAddressIsValid { get; set; }

        public Command SaveCommand { get; private set; }

        public string SerialNumber
        {
            get => _serialNumber;
            private set => SetProperty(ref _serialNumber, value, nameof(SerialNumber));
        }

        internal Device Device
        {
            get => _device;
            // Setting Device runs OnDeviceChanged, which refreshes every displayed field from it.
            set => SetProperty(ref _device, value, OnDeviceChanged, nameof(Device));
        }

        public void ValidatedDeviceSuccessfully(Device device)
        {
        }

        public void ValidateDeviceDataFailed(DeviceValidationError deviceValidationError)
        {
            // Both fields are recomputed from the same flag value, and a field with no matching
            // flag gets null, which clears any earlier message.
            IpAddressValidationError = GetIpAddressValidationErrorText(deviceValidationError);
            DesignationValidationError = GetDesignationValidationErrorText(deviceValidationError);
            // Ends the loading overlay that InvokeSaveDevice showed before raising SaveDevice.
            UserDialogs.HideLoading();
        }

        public void ValidateDeviceConnectionFailed(Device device)
        {
            UserDialogs.HideLoading();

            // The device passed in is the one that failed the connection check, so a Yes answer
            // force-saves that same object through ConfirmSaveDevice.
            UserDialogs.Confirm(new ConfirmConfig
            {
                Message = this["DeviceNotReachable_ConnectAnyway"],
                OkText = this["Yes"],
                CancelText = this["No"],
                OnAction = (confirm => ConfirmSaveDevice(confirm, device))
            });
        }

        public void SavedDeviceSuccessfully(Device device)
        {
            // Set before navigating so that a Save tap during the back navigation is ignored by
            // InvokeSaveDevice.
            _closing = true;

            UserDialogs.HideLoading();
            
            // The saved device goes back under the same "Device" key that OnNavigatingTo reads.
            var navParameter = new NavigationParameters
            {
                { "Device", device }
            };
            GoBackAsync(navParameter);
        }
        
        public void ConfirmSaveDevice(bool confirm, Device device)
        {
            // A No answer does nothing more; ValidateDeviceConnectionFailed has already hidden the
            // overlay.
            if (confirm)
            {
                ResetValidationErrors();
                UserDialogs.ShowLoading(this["Saving"] + "...", MaskType.Black);
                ForceSaveDevice?.Invoke(device);
            }
        }

        public void OnDeletedDevice()
        {
            // After a delete the app returns to the root page, not just one step back.
            _navigationService.GoBackToRootAsync();
        }

        protected override void InitializeCommands()
        {
            SaveCommand = new Command(InvokeSaveDevice);
            DeleteCommand = new Command(OnDelete);
        }

        /// <summary>
        /// Declared async void so the command can await the confirmation dialog, and the delete
        /// event is raised only after the user answers Yes.
        /// </summary>
        private async void OnDelete()
        {
            await ConfirmDeleteDeviceAsync(() => InvokeDeleteDevice(Device));
        }

        private string GetDesignationValidationErrorText(DeviceValidationError deviceValidationError)
        {
            // Keeps only the name-related flags, so IP-related flags in the same value do not
            // affect this field. If only DeviceNameIsEmpty is set, the lookup key becomes
            // DeviceValidationError_DeviceNameIsEmpty.
            var designationValidationError = deviceValidationError & (DeviceValidationError.DeviceNameIsEmpty |
                                             DeviceValidationError.DeviceNameIsTooLong |
                                             DeviceValidationError.InvalidDesignation | DeviceValidationError.DuplicateDesignation);

            if (designationValidationError != 0)
            {
                return this[$"DeviceValidationError_{designationValidationError}"];
            }

            return null;
        }

        private string GetIpAddressValidationErrorText(DeviceValidationError deviceValidationError)
        {
            // Keeps only the address-related flags, including import and serial-number failures,
            // which are all shown under the IP field.
            var ipAddressValidationError = deviceValidationError & (DeviceValidationError.IpAddressIsEmpty |
                                           DeviceValidationError.IpAddressIsInvalid |
                                           DeviceValidationError.ImportFailed |
                                           DeviceValidationError.InvalidIpAddress | DeviceValidationError.DuplicateIpAddress |
                                           DeviceValidationError.WrongSerialNumber);

            if (ipAddressValidationError != 0)
            {
                return this[$"DeviceValidationError_{ipAddressValidationError}"];
            }

            return null;
        }

        private async System.Threading.Tasks.Task ConfirmDeleteDeviceAsync(Action onConfirmed)
        {
            // Uses the designation stored on Device, not any unsaved edit in the Designation
            // property.
            string popupMessage = string.Format(this["DeviceDeleteVerify"], Device.Designation);

            var answer = await UserDialogs.ConfirmAsync(popupMessage, this["Delete"], this["Yes"], this["No"]);

            if (answer)
            {
                onConfirmed();
            }
        }

        private void GetDeviceFromParameters(INavigationParameters parameters, Action<Device> onHasDevice)
        {
            // If the parameters carry no Device, nothing changes and the device loaded earlier
            // stays.
            if (parameters.TryGetValue<Device>("Device", out var device))
            {
                onHasDevice(device);
            }
        }

        private Device GetDeviceToSave()
        {
            // Fields not edited on this page come from Device through CopyTo, and only the
            // designation and address are overwritten with the edited values.
            var deviceToSave = Device.CopyTo<Device>();

            deviceToSave.Designation = Designation;
            deviceToSave.IpAddress = NewIpAddress;

            return deviceToSave;
        }

        private void OnDeviceChanged()
        {
            try
            {
                // The type name and the image are both looked up by the device's type shorthand.
                DeviceType = _deviceTypeMapper.GetMappingByShorthand(Device.TypeShorthand).FullTypeName;
                SerialNumber = Device.SerialNumber;
                DeviceImage = _imageDictionary[Device.TypeShorthand];
                IpAddress = Device.IpAddress;
                // The editable address starts equal to the current one, so saving without edits
                // keeps it.
                NewIpAddress = IpAddress;
                Designation = Device.Designation;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            _closing = false;

            GetDeviceFromParameters(parameters, device => Device = device);
        }

        private void InvokeSaveDevice()
        {
            if (!_closing)
            {   
                // The overlay stays until a result method such as ValidateDeviceDataFailed or
                // SavedDeviceSuccessfully hides it.
                UserDialogs.ShowLoading(this["Saving"] + "...", MaskType.Black);
                {
                    // Old errors are cleared before the save event so that only the new result's
                    // messages show.
                    ResetValidationErrors();
                    SaveDevice?.Invoke(GetDeviceToSave());
                }
            }
        }

        private void InvokeDeleteDevice(Device device)
        {
            DeleteDevice?.Invoke(device);
        }

        private void ResetValidationErrors()
        {
            IpAddressValidationError = string.Empty;
            DesignationValidationError = string.Empty;
        }
    }
}
