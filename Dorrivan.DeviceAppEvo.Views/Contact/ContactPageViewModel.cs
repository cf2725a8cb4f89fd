/*
 * Serves a contact screen that does no contact work itself and instead raises events for a
 * listener to handle. Navigating to the page raises Start, and a listener can then set the caption
 * through OnInitializeWithContact or OnInitializeWithoutContact. The contact command raises
 * ContactService, to which a listener can answer with PromptContactChannel or one of the message
 * methods. Choices made in the action sheet come back through the helper's events and are passed
 * on as CallPhoneNumber or ComposeEMail.
 */
using System;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Support.Contacts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.ContactUs
{
    public class ContactPageViewModel : ViewModelBase, IContactServiceViewmodel
    {
        private readonly ServiceContactActionSheetHelper _actionSheetHelper;
        private string _captionContactService;

        public ContactPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs, ServiceContactActionSheetHelper actionSheetHelper)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _actionSheetHelper = actionSheetHelper;
            // The helper's events are relayed through this class's own events, so listeners
            // subscribe here and never need the helper.
            _actionSheetHelper.ComposeEMail += InvokeComposeEMail;
            _actionSheetHelper.CallPhoneNumber += InvokeCallPhoneNumber;
            // Start is raised on navigation rather than in the constructor, so listeners attached
            // after construction still receive it.
            NavigatingTo += OnNavigatingTo;
        }

        public event Action ContactService;
        public event Action<string> CallPhoneNumber;
        public event Action<string> ComposeEMail;
        public event Action Start;

        public string CaptionContactService
        {
            get { return _captionContactService; }
            private set { SetProperty(ref _captionContactService, value); }
        }

        public Command ContactServiceCommand { get; private set; }

        public Command ContactDorrivanCommand { get; private set; }

        public void OnHasNoPhoneNumbers()
        {
            ShowMessageForTextKey("ContactPage_ContactHasNoNumbersOrEMailAddresses");
        }

        public void OnNoContactIsSetUp()
        {
            ShowMessageForTextKey("ContactPage_ContactIsNotSet");
        }

        public void PromptContactChannel(ContactChannel[] contactChannels)
        {
            _actionSheetHelper.ShowActionSheet(contactChannels);
        }

        public void OnInitializeWithContact(Dorrivan.Libs.App.Core.Contact contact)
        {
            var contactViewModel = new ContactViewModel(contact);
            // The localized text is a format pattern; for example, a pattern "Contact {0}" and a
            // display name "Support" give "Contact Support".
            CaptionContactService = string.Format(this["ContactServiceWithName"], contactViewModel.DisplayName);
        }

        public void OnInitializeWithoutContact()
        {
            CaptionContactService = this["ContactService"];
        }

        protected override void InitializeCommands()
        {
            // The command parameter is ignored, and with no ContactService subscriber the command
            // does nothing.
            ContactServiceCommand = new Command(param => InvokeCallContact());
            ContactDorrivanCommand = new Command(OnContactDorrivan);
        }

        protected virtual void InvokeCallContact()
        {
            ContactService?.Invoke();
        }

        protected virtual void InvokeCallPhoneNumber(string phoneNumber)
        {
            CallPhoneNumber?.Invoke(phoneNumber);
        }

        private void OnNavigatingTo(INavigationParameters navigationParameters)
        {
            InvokeStart();
        }

        private void InvokeComposeEMail(string eMailAddress)
        {
            ComposeEMail?.Invoke(eMailAddress);
        }

        private void OnContactDorrivan()
        {
            NavigateAsync("ContactFormPage");
        }

        private void ShowMessageForTextKey(string textKey)
        {
            // The key is resolved through the localizer indexer before it is shown, so callers
            // pass keys, not display text.
            UserDialogs.Alert(this[textKey]);
        }

        private void InvokeStart()
        {
            Start?.Invoke();
        }
    }
}
