using System;
using Acr.UserDialogs;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantConnectMelaviewEnterIpAddress
{
    /// <summary>
    /// The view model of the Assistant Connect Melaview Enter Ip Address page.
    /// </summary>
    public class AssistantConnectMelaviewEnterIpAddressPageViewModel : AssistantConnectMelaviewViewModelBase, IAssistantViewModel
    {
        /// <summary>
        /// Bound two-way to the entry field; null until the user types something.
        /// </summary>
        private string _ipAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssistantConnectMelaviewEnterIpAddressPageViewModel"/> class. 
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="stringLocalizer">The string localizer.</param>
        /// <param name="userDialogs">The user dialogs.</param>
        /// <param name="assistantPageProvider">The assistant page provider.</param>
        public AssistantConnectMelaviewEnterIpAddressPageViewModel(
            INavigationService navigationService, 
            IStringLocalizer stringLocalizer, 
            IUserDialogs userDialogs,
            IAssistantPageProvider assistantPageProvider) : base(
                navigationService, 
                stringLocalizer, 
                userDialogs, 
                assistantPageProvider)
        { }

        /// <summary>
        /// Occurs when ip address got entered.
        /// </summary>
        public override event Action<string> IpAddressEntered;

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        public string IpAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                // SetProperty raises PropertyChanged only when the value actually changes.
                SetProperty(ref _ipAddress, value);
            }
        }

        /// <summary>
        /// Gets the enter ip address description.
        /// </summary>
        public string Description
        {
            get
            {
                return this["AssistantConnectMelaviewEnterIpAddressPage_Description"];
            }
        }

        /// <summary>
        /// Gets a value indicating whether the next button should be visible.
        /// </summary>
        public bool IsNextVisible
        {
            get
            {
                // Unlike the mode selection page, this step needs the Next button; its caption
                // reads "Connect".
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the previous button should be visible.
        /// </summary>
        public bool IsPreviousVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the next button caption.
        /// </summary>
        public string NextCaption
        {
            get
            {
                return this["Connect"];
            }
        }

        /// <summary>
        /// Gets the next button command.
        /// </summary>
        public Command NextCommand { get; private set; }

        /// <summary>
        /// Gets the previous button caption.
        /// </summary>
        public string PreviousCaption
        {
            get
            {
                return this["Assistant_Previous"];
            }
        }

        /// <summary>
        /// Gets the previous button command.
        /// </summary>
        public Command PreviousCommand { get; private set; }

        /// <summary>
        /// Gets the main title.
        /// </summary>
        public string MainTitle
        {
            get
            {
                return this["AssistantConnectMelaview_MainTitle"];
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return this["AssistantConnectMelaview_Title"];
            }
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        protected override void InitializeCommands()
        {
            // The Next command has no CanExecute, so the button is enabled even when no address
            // has been entered.
            NextCommand = new Command(OnNext);
            PreviousCommand = new Command(OnPrevious);
        }

        /// <summary>
        /// Called when the next button gets tapped.
        /// </summary>
        private void OnNext()
        {
            // This step only reports the address. Connecting and navigating onward are left to
            // whoever handles IpAddressEntered.
            InvokeIpAddressEntered();
        }

        /// <summary>
        /// Invokes the <see cref="IpAddressEntered"/> event.
        /// </summary>
        private void InvokeIpAddressEntered()
        {
            // The null-conditional call makes a tap with no subscribers do nothing; the current
            // IpAddress value is passed at the moment of the tap.
            IpAddressEntered?.Invoke(IpAddress);
        }
    }
}
