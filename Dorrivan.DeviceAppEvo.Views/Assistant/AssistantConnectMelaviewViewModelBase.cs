using System;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;

namespace Dorrivan.DeviceAppEvo.Views.Assistant
{
    /// <summary>
    /// Assistant steps that connect the MELAview, by an entered or a scanned address. The
    /// connecting code answers the events through the IConnectMelaviewViewModel callbacks; a
    /// loading dialog with a cancel button covers the attempt.
    /// </summary>
    public abstract class AssistantConnectMelaviewViewModelBase : ViewModelBase, IConnectMelaviewViewModel
    {
        private readonly IAssistantPageProvider _assistantPageProvider;
        private IProgressDialog _loadingDialog;
        private string _errorMessage;

        protected AssistantConnectMelaviewViewModelBase(INavigationService navigationService, IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs, IAssistantPageProvider assistantPageProvider)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _assistantPageProvider = assistantPageProvider;
        }

        public virtual event Action<string> IpAddressEntered;
        public event Action<string> IpAddressesScanned;
        public event Action CancelConnectionAttempt;

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public void OnMelaviewConnectionAttemptStarted()
        {
            ErrorMessage = string.Empty;
            _loadingDialog = UserDialogs.Loading(this["Loading"], () => CancelConnectionAttempt?.Invoke(), this["Cancel"], true, MaskType.Black);
        }

        /// <summary>
        /// The assistant's mode tells where to go on: back to the seal checks to archive them, or
        /// on to the device search.
        /// </summary>
        public void OnMelaviewConnectionSuccessful()
        {
            _loadingDialog?.Dispose();
            _assistantPageProvider.CheckNavigationAfterMelaviewConnection(
                (page, parameters) => NavigateAsync(page, parameters),
                parameters => NavigationService.GoBackToRootAsync(parameters));
        }

        public virtual void OnMelaviewConnectionFailed(string errorKey)
        {
            _loadingDialog?.Dispose();
            ErrorMessage = this[errorKey];
        }

        public virtual void OnMelaviewConnectionAttemptCanceled()
        {
            _loadingDialog?.Dispose();
        }

        protected void InvokeIpAddressesScanned(string scannedText)
        {
            IpAddressesScanned?.Invoke(scannedText);
        }

        protected void OnPrevious()
        {
            GoBackAsync();
        }
    }
}
