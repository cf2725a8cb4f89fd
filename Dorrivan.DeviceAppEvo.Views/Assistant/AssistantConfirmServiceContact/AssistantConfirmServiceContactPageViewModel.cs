/*
 * Shows a chosen service contact for confirmation and saves it. On navigation it reads a Contact
 * from the "contact" parameter, wraps it in a ContactViewModel and raises change notifications for
 * the read-only display properties derived from it. Save writes the underlying contact to settings
 * under "ServiceContact" and then leaves the assistant through the helper. Cancel and selecting
 * another contact both just navigate back.
 */
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Support.Contacts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantConfirmServiceContact
{
    public class AssistantConfirmServiceContactPageViewModel : ViewModelBase, IAssistantViewModel
    {
        private readonly ISettingsRepository _settingsRepository;
        private readonly IAssistantHelper _assistantHelper;
        /// <summary>
        /// This is set only in OnNavigatingTo; until then it is null, and the null-conditional
        /// display properties return null.
        /// </summary>
        private ContactViewModel _contact;

        public AssistantConfirmServiceContactPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
                                                           ISettingsRepository settingsRepository, IAssistantHelper assistantHelper) : base(navigationService, stringLocalizer)
        {
            _settingsRepository = settingsRepository;
            _assistantHelper = assistantHelper;

            NavigatingTo += OnNavigatingTo;
        }

        public string Description => this["AssistantConfirmServiceContactPage_Description"];
        
        public string NextCaption => this["Save"];

        public string PreviousCaption => this["Cancel"];

        /// <summary>
        /// Both levels are null-checked, so this returns null when either the wrapper or its
        /// Contact is missing.
        /// </summary>
        public string CompanyName => _contact?.Contact?.CompanyName;

        public string Name => _contact?.DisplayName;

        public string Addresses => _contact?.Addresses;
        
        public string Telephone => _contact?.PhoneNumbers;
        
        public string EMail => _contact?.FirstEMailAddress;

        public bool IsNextVisible => true;

        public bool IsPreviousVisible => true;

        public Command NextCommand { get; private set; }

        public Command PreviousCommand { get; private set; }

        public Command SelectOtherContactCommand { get; private set; }

        public string MainTitle => this["Assistant_Title"];

        public string Title => this["AssistantConfirmServiceContactPage_Title"];

        protected override void InitializeCommands()
        {
            NextCommand = new Command(OnNext);
            // The lambda discards the command parameter so that the parameterless OnPrevious can
            // serve as the handler.
            PreviousCommand = new Command(obj => OnPrevious());
            SelectOtherContactCommand = new Command(OnSelectOtherContact);
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            var contact = parameters.GetValue<Libs.App.Core.Contact>("contact");
            _contact = new ContactViewModel(contact);

            // These properties have no setters and only read _contact, so bindings learn of the
            // new contact only through these explicit notifications.
            RaisePropertyChanged(nameof(CompanyName));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(Addresses));
            RaisePropertyChanged(nameof(Telephone));
            RaisePropertyChanged(nameof(EMail));
        }

        private void OnNext()
        {
            // The contact is stored before the assistant is left. This relies on navigation having
            // already set _contact.
            _settingsRepository.SetValue("ServiceContact", _contact.Contact);

            _assistantHelper.LeaveAssistant();
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }

        private void OnSelectOtherContact()
        {
            GoBackAsync();
        }
    }
}
