/*
 * Lets the user reach the service contact stored in the settings. On start, the view model is
 * initialized with or without that contact. Contacting service reads the contact again and works
 * through the contact channel selector in a fixed order. A phone-call channel is tried first, then
 * an e-mail channel, and finally the view model is asked to prompt among the channels or told
 * there are none. When the user then picks a number or address, the matching view model events
 * call the contact service directly.
 */
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo
{
    internal partial class ContactServiceIntegration : Integration<IContactServiceViewmodel>
    {
        private readonly IContactService _contactService;
        private readonly ISettingsRepository _settingsRepository;
        private readonly IContactChannelSelector _contactChannelSelector;

        public ContactServiceIntegration(ISettingsRepository settingsRepository,
            IContactService contactService, IContactChannelSelector contactChannelSelector)
        {
            _settingsRepository = settingsRepository;
            _contactService = contactService;
            _contactChannelSelector = contactChannelSelector;
        }

        protected override void SubscribeEvents(IContactServiceViewmodel viewModel)
        {
            viewModel.ContactService += OnContactService;
            viewModel.CallPhoneNumber += OnCallPhoneNumber;
            viewModel.ComposeEMail += OnComposeEMail;
            viewModel.Start += OnStart;
        }

        protected override void UnsubscribeEvents(IContactServiceViewmodel viewModel)
        {
            viewModel.ContactService -= OnContactService;
            viewModel.CallPhoneNumber -= OnCallPhoneNumber;
            viewModel.ComposeEMail -= OnComposeEMail;
            viewModel.Start -= OnStart;
        }

        private void OnStart()
        {
            // Loads the whole Settings object, whereas ContactService reads only the one value.
            Core.Settings settings = _settingsRepository.LoadSettings();

            if (IsContactSet(settings.ServiceContact))
            {
                ViewModel?.OnInitializeWithContact(settings.ServiceContact);
            }
            else
            {
                ViewModel?.OnInitializeWithoutContact();
            }
        }

        private void OnContactService()
        {
            ContactService(channels => ViewModel?.PromptContactChannel(channels), () => ViewModel?.OnNoContactIsSetUp(),
                () => ViewModel?.OnHasNoPhoneNumbers());
        }

        private void OnCallPhoneNumber(string phoneNumber) => CallPhoneNumber(phoneNumber);

        private void OnComposeEMail(string eMailAddress) => ComposeEMail(eMailAddress);

        private void ContactService(System.Action<ContactChannel[]> onPromptContactChannel, System.Action onNoServiceContact,
            System.Action onNoContactChannels)
        {
            // The key comes from nameof(Core.Settings.ServiceContact), so renaming that property
            // also changes the stored key that is read.
            Libs.App.Core.Contact contact = _settingsRepository.GetValue<Libs.App.Core.Contact>(nameof(Core.Settings.ServiceContact));
            
            if (IsContactSet(contact))
            {
                // The fallbacks are nested. If the selector takes the phone-call branch,
                // CallPhoneNumber runs and e-mail is never checked. If not, the e-mail check runs,
                // and only when that also falls through does GetContactChannels prompt the view
                // model or report no channels.
                _contactChannelSelector.HasSingleContactChannel(contact, ContactChannel.ContactType.PhoneCall,
                    CallPhoneNumber,
                    () =>
                    {
                        _contactChannelSelector.HasSingleContactChannel(contact, ContactChannel.ContactType.EMail,
                            ComposeEMail,
                            () =>
                            {
                                _contactChannelSelector.GetContactChannels(contact,
                                    onPromptContactChannel, onNoContactChannels);
                            });
                    });
            }
            else
            {
                onNoServiceContact.Invoke();
            }
        }

        private void ComposeEMail(string eMailAddress)
        {
            _contactService.ComposeEMail(eMailAddress);
        }

        /// <summary>
        /// A contact counts as set whenever it is non-null; its channels are not checked here.
        /// </summary>
        private bool IsContactSet(Libs.App.Core.Contact contact) => contact != null;

        private void CallPhoneNumber(string phoneNumber)
        {
            _contactService.CallPhoneNumber(phoneNumber);
        }
    }
}
