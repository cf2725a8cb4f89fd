/*
 * Drives a contact form whose loading, validation and sending are handled elsewhere. The view
 * model raises LoadDevices, ValidateEMail and SendEMail, and the results come back through the
 * public On... methods. Navigating to the page raises LoadDevices, and OnLoadedDevices fills
 * Devices. SendCommand resets ValidationResult, shows a loading overlay and raises ValidateEMail,
 * and a successful validation then raises SendEMail. The user picks a device from SerialNumbers or
 * the localized free-text entry, and the chosen serial is written into EMail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.ContactForm
{
  public sealed class ContactFormPageViewModel : ViewModelBase, ILoadDevicesViewModel, ICheckInternetViewmodel
  {
    public EMail EMail { get; } = new EMail();
    public ContactFormPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs)
      :base(navigationService, stringLocalizer, userDialogs)
    {
      NavigatingTo += OnNavigatingTo;
    }

    public event Action LoadDevices;
    public event Action<EMail> SendEMail;
    public event Action<EMail> ValidateEMail;

    public Command SendCommand { get; private set; }

    public IEnumerable<Device> Devices
    {
      get { return _devices; }
      set
      {
        // SerialNumbers, HasAnyDevices and ShowSerialNumberEntry are all derived from Devices, so
        // each one gets its own change notification here.
        SetProperty(ref _devices, value);
        RaisePropertyChanged(nameof(SerialNumbers));
        RaisePropertyChanged(nameof(HasAnyDevices));
        RaisePropertyChanged(nameof(ShowSerialNumberEntry));
      }
    }

    /// <summary>
    /// Each device is shown as "serial (designation)", with the localized free-text option appended
    /// last. When Devices is null, the list is null.
    /// </summary>
    public IEnumerable<string> SerialNumbers => Devices?.Select(d => string.Format("{0} ({1})", d.SerialNumber, d.Designation)).Append(this["FreeText"]).ToArray();

    public string SelectedDeviceSerialNumber
    {
      get { return _selectedDeviceSerialNumber; }
      set
      {
        SetProperty(ref _selectedDeviceSerialNumber, value);
        // Choosing the free-text option clears the serial so that the user types it into the
        // entry. Any other non-null choice stores only the serial part.
        if (value == this["FreeText"])
        {
          EMail.DeviceSerialNumber = String.Empty;
          RaisePropertyChanged(nameof(EMail));
          RaisePropertyChanged(nameof(ShowSerialNumberEntry));
        }
        else if (value != null)
        {
          EMail.DeviceSerialNumber = StripDesignation(value);
          RaisePropertyChanged(nameof(ShowSerialNumberEntry));
        }
      }
    }

    private static string StripDesignation(string fullDisplaySerialNumber)
    {
      // Keeps the leading run of non-whitespace characters: "AB123 (Pump)" gives "AB123". A value
      // that starts with whitespace does not match and yields an empty string.
      return Regex.Match(fullDisplaySerialNumber, @"^([\S]+)").Groups[1].Value;
    }

    public bool HasAnyDevices => Devices?.Any() ?? false;

    /// <summary>
    /// The serial entry is shown when there are no devices to pick from or when the free-text
    /// option is selected.
    /// </summary>
    public bool ShowSerialNumberEntry => !HasAnyDevices || SelectedDeviceSerialNumber == this["FreeText"];

    public EMailValidationResult ValidationResult
    {
      get { return _validationResult; }
      private set { SetProperty(ref _validationResult, value); }
    }

    public bool IsConnected
    {
      get { return _isConnected; }
      set { SetProperty(ref _isConnected, value); }
    }

    public void OnEMailValidationFailed(EMailValidationResult validationResult)
    {
      UserDialogs.HideLoading();
      ValidationResult = validationResult;
    }

    public void OnLoadedDevices(IEnumerable<Device> devices)
    {
      Devices = devices;
    }

    public void OnSendEMailFailed()
    {
      UserDialogs.HideLoading();
      UserDialogs.Toast(this["SendEMailFailed"]);
    }

    public void OnSentEMailSuccessfully()
    {
      UserDialogs.HideLoading();
      UserDialogs.Toast(this["SentEMailSuccessfully"]);
      // After a successful send, navigation goes two levels up and then to DevicesPage.
      NavigateAsync("../../DevicesPage");
    }

    public void OnValidatedEmailSuccessfully(EMail eMail)
    {
      InvokeSendEMail(eMail);
    }

    public void ShowNoInternetConnectionMessage()
    {
      UserDialogs.HideLoading();
      UserDialogs.Toast(this["NoInternetConnection"], TimeSpan.FromSeconds(2));
    }

    protected override void InitializeCommands()
    {
      // Built without a CanExecute delegate, so the command is always enabled.
      SendCommand = new Command(OnSend);
    }

    private void InvokeLoadDevices()
    {
      LoadDevices?.Invoke();
    }

    private void InvokeSendEMail(EMail eMail)
    {
      SendEMail?.Invoke(eMail);
    }

    private void InvokeValidateEMail(EMail eMail)
    {
      ValidateEMail?.Invoke(eMail);
    }

    private void OnNavigatingTo(INavigationParameters navigationParameters)
    {
      InvokeLoadDevices();
    }

    private void OnSend()
    {
      // A fresh result clears errors from a previous attempt before validation starts. The overlay
      // shown here is hidden again by the validation failure, send result or no-connection
      // handlers.
      ValidationResult = new EMailValidationResult();
      UserDialogs.ShowLoading(string.Empty, MaskType.Black);
      InvokeValidateEMail(EMail);
    }

    private IEnumerable<Device> _devices;
    private string _selectedDeviceSerialNumber;
    private EMailValidationResult _validationResult = new EMailValidationResult();
    private bool _isConnected = true;
  }
}
