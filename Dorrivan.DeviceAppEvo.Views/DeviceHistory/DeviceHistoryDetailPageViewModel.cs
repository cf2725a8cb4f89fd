/*
 * Shows one recorded device state, taken from the "device" navigation parameter before the page
 * appears. Solving raises FindIssue with the event number and the device type. A handler answers
 * through OnFoundIssue, which opens the solution page with an issue built from the error, or
 * through OnFindIssueFailed, which shows a toast.
 */
using System;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Troubleshooting;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;
using DeviceError = Dorrivan.Libs.App.Core.DeviceError;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.DeviceHistory
{
    /// <summary>
    /// A recorded warning or malfunction of a device, given as "device". Solving it looks the
    /// event up in the troubleshooting data and opens the solution found.
    /// </summary>
    public class DeviceHistoryDetailPageViewModel : ViewModelBase, IIssuesViewModel
    {
        private readonly IssueViewModelFactory _issueViewModelFactory;
        private Device _device;

        public DeviceHistoryDetailPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs,
            IssueViewModelFactory issueViewModelFactory)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _issueViewModelFactory = issueViewModelFactory;
            NavigatingTo += OnNavigatingTo;
        }

        public event FindIssueHandler FindIssue;
        public event Action<string> ScanIssueCode;

        /// <summary>
        /// An interruption counts as an error here. Before any device arrives, both flags are
        /// false.
        /// </summary>
        public bool IsError => _device?.State == DeviceState.Error || _device?.State == DeviceState.Interrupted;
        public bool IsWarning => _device?.State == DeviceState.Warning;
        public string ErrorCode => _device?.EventNumber?.ToString();
        public string ErrorTitle => _device?.EventText;
        public string ErrorText => _device?.EventBodyText;
        /// <summary>
        /// True whenever the event title is empty or blank, including before a device arrives, so
        /// the page shows its placeholder instead of empty fields.
        /// </summary>
        public bool ShowPlaceholder => string.IsNullOrWhiteSpace(ErrorTitle);
        public Command SolveIssueCommand { get; private set; }

        public void OnFindIssueFailed(FindIssueError error)
        {
            // The localized text key is built from the error's enum member name, which follows the
            // prefix FindIssueError_.
            UserDialogs.Toast(this[$"FindIssueError_{error}"]);
        }

        public void OnFoundIssue(DeviceError error, string serialNumber)
        {
            NavigateAsync("IssueSolutionPage", new NavigationParameters
            {
                { "IssueViewModel", _issueViewModelFactory.FromDeviceError(error) },
                { "SerialNumber", _device.SerialNumber }
            });
        }

        protected override void InitializeCommands()
        {
            SolveIssueCommand = new Command(() => FindIssue?.Invoke(ErrorCode, _device.TypeShorthand));
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("device", out _device))
            {
                // Every shown property is derived from _device, so one notification with an empty
                // name refreshes all of them together.
                RaisePropertyChanged(string.Empty);
            }
        }
    }
}
