/*
 * Lets the user attach a device serial number to an issue and then hands the issue to the share
 * service. On navigation it loads every device as a "serial (designation)" label, adds a localized
 * free-text entry and reads the ShareIssue from the navigation parameters. It then preselects the
 * label whose serial matches. Picking a label writes its serial into ShareIssue, and picking free
 * text clears it so it can be typed in. The two visibility flags are computed on read, so they
 * refresh only when property changes are raised for them.
 */
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.Views.IssueSolution.ShareIssue
{
    public class ShareIssueFormPageViewModel : ViewModelBase
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IShareIssueService _shareIssueService;

        private string[] _serialNumbers;
        private string _selectedDeviceSerialNumber;
        private Export.Contracts.ShareIssue _shareIssue;

        public ShareIssueFormPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IDeviceRepository deviceRepository, IShareIssueService shareIssueService) : base(navigationService, stringLocalizer)
        {
            _deviceRepository = deviceRepository;
            _shareIssueService = shareIssueService;
            NavigatingTo += OnNavigatingTo;
        }

        public Xamarin.Forms.Command ShareCommand { get; set; }

        public string[]? SerialNumbers
        {
            get
            {
                return _serialNumbers;
            }
            set
            {
                SetProperty(ref _serialNumbers, value);
            }
        }
        public Export.Contracts.ShareIssue ShareIssue
        {
            get
            {
                return _shareIssue;
            }
            set
            {
                SetProperty(ref _shareIssue, value);
            }
        }
        public string? SelectedDeviceSerialNumber
        {
            get
            {
                return _selectedDeviceSerialNumber;
            }
            set
            {
                SetProperty(ref _selectedDeviceSerialNumber, value, OnSelectedDeviceSerialNumberChanged);
            }
        }
        public bool ShowSerialNumberPicker
        {
            get
            {
                var serialNumbers = SerialNumbers;
                if (serialNumbers == null)
                {
                    return false;
                }

                // The picker shows only if at least one device label exists besides the free-text
                // entry. With no devices the list holds just that entry, and the entry field is
                // shown instead.
                return serialNumbers.Any(serialNumber => serialNumber != this["FreeText"]);
            }
        }

        public bool ShowSerialNumberEntry
        {
            get
            {
                return !ShowSerialNumberPicker || SelectedDeviceSerialNumber == this["FreeText"];
            }
        }

        protected override void InitializeCommands()
        {
            ShareCommand = new(OnShare);
        }

        private void OnSelectedDeviceSerialNumberChanged()
        {
            if (SelectedDeviceSerialNumber == this["FreeText"])
            {
                // Clearing the serial leaves the entry field empty for typing. Raising the change
                // for ShareIssue lets bindings to its nested serial refresh.
                ShareIssue.SerialNumber = string.Empty;
                RaisePropertyChanged(nameof(ShareIssue));
            }
            else if (SelectedDeviceSerialNumber != null)
            {
                // For example, "AB123 (Pump)" stores "AB123".
                ShareIssue.SerialNumber = ExtractSerialNumber(SelectedDeviceSerialNumber);
            }

            RaisePropertyChanged(nameof(ShowSerialNumberEntry));
        }

        private async void OnNavigatingTo(INavigationParameters navigationParameters)
        {
            // Devices load first because PreselectSerialNumber reads SerialNumbers without a null
            // check. ShareIssue is assigned only after this await returns.
            await InitializeAvailableSerialNumbers();

            ShareIssue = navigationParameters.GetValue<Export.Contracts.ShareIssue>(nameof(ShareIssue));
            PreselectSerialNumber();

            RaisePropertyChanged(nameof(ShowSerialNumberEntry));
            RaisePropertyChanged(nameof(ShowSerialNumberPicker));
        }

        private void PreselectSerialNumber()
        {
            var selectableSerialNumbers = SerialNumbers!.Where(serialNumber => serialNumber != this["FreeText"]).ToArray();
            // The issue's existing serial is compared against the serial part of each label, not
            // the whole label.
            if (selectableSerialNumbers.Select(ExtractSerialNumber).Contains(ShareIssue.SerialNumber))
            {
                SelectedDeviceSerialNumber = selectableSerialNumbers.First(serialNumber => ExtractSerialNumber(serialNumber) == ShareIssue.SerialNumber);
            }
            else if (selectableSerialNumbers.Any() && !string.IsNullOrWhiteSpace(ShareIssue.SerialNumber))
            {
                // The backing field is set directly so OnSelectedDeviceSerialNumberChanged does
                // not run and clear the serial the issue already carries. The notifications are
                // raised by hand instead.
                _selectedDeviceSerialNumber = this["FreeText"];
                RaisePropertyChanged(nameof(SelectedDeviceSerialNumber));
                RaisePropertyChanged(nameof(ShareIssue));
            }
        }

        private string ExtractSerialNumber(string serialNumber)
        {
            // Returns the first run of non-whitespace characters. Input with no such run yields an
            // empty string, because the failed group's value is empty.
            return Regex.Match(serialNumber, @"(\S+)").Groups[1].Value;
        }

        private async Task InitializeAvailableSerialNumbers()
        {
            var devices = await _deviceRepository.GetAllDevicesAsync();
            // The free-text entry is always appended last, after all device labels.
            SerialNumbers = devices.Select(device => device.SerialNumber + " (" + device.Designation + ")").Append(this["FreeText"]).ToArray();
        }

        private void OnShare()
        {
            // Shares the ShareIssue object as it stands after the bindings and selection logic
            // have edited it.
            _shareIssueService.Share(ShareIssue);
        }
    }
}
