using System;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting.ScanIssueCode
{
    /// <summary>
    /// The error code scanner. A scanned code is raised as ScanIssueCode; the issue found opens its
    /// solution in place of the scanner, a failed lookup shows its reason above the camera.
    /// </summary>
    public class ScanIssuePageViewModel : ViewModelBase, IIssuesViewModel
    {
        private readonly IssueViewModelFactory _issueViewModelFactory;
        private string _errorMessage;

        public ScanIssuePageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs, IssueViewModelFactory issueViewModelFactory)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _issueViewModelFactory = issueViewModelFactory;
        }

        public event FindIssueHandler FindIssue;
        public event Action<string> ScanIssueCode;

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public Command ScannedCommand { get; private set; }

        public void OnFindIssueFailed(FindIssueError error)
        {
            ErrorMessage = this[$"{nameof(FindIssueError)}_{error}"];
        }

        /// <summary>
        /// The scanner page is replaced, so going back leads to the list, not to a stopped camera.
        /// </summary>
        public void OnFoundIssue(DeviceError error, string serialNumber)
        {
            ErrorMessage = null;
            NavigateAsync("../IssueSolutionPage", new NavigationParameters
            {
                { "IssueViewModel", _issueViewModelFactory.FromDeviceError(error) },
                { "SerialNumber", serialNumber }
            });
        }

        protected override void InitializeCommands()
        {
            ScannedCommand = new Command<string>(code => ScanIssueCode?.Invoke(code));
        }
    }
}
