/*
 * Lets the user confirm a support contact as the service contact. On arrival, it wraps the contact
 * passed in the "Contact" navigation parameter. The set command loads the stored settings, or new
 * defaults when none are stored, replaces only the service contact, saves them, and goes to the
 * settings page. The command depends on ContactViewModel having been filled by a navigation first.
 */
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Prism.Navigation;
using Xamarin.Forms;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Views.Support.Contacts;

namespace Dorrivan.DeviceAppEvo.Views.Settings.SetServiceContact
{
    using Settings = Dorrivan.DeviceAppEvo.Core.Settings;

    public class SetServiceContactPageViewModel : ViewModelBase
    {
        private readonly ISettingsRepository _settingsRepository;

        private ContactViewModel _contactViewModel;
        public ContactViewModel ContactViewModel
        {
            get => _contactViewModel;
            // The setter is private so only incoming navigation replaces the contact, and
            // SetProperty lets bound views learn of the change.
            private set => SetProperty(ref _contactViewModel, value);
        }

        public Command SetContactCommand { get; set; }

        public SetServiceContactPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, ISettingsRepository settingsRepository)
            : base(navigationService, stringLocalizer)
        {
            _settingsRepository = settingsRepository;
            // Subscribed once here, so each arrival at the page rebuilds ContactViewModel from the
            // incoming parameters.
            NavigatingTo += OnNavigatingTo;
        }

        protected override void InitializeCommands()
        {
            SetContactCommand = new Command(OnSetContact);
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            var contact = parameters.GetValue<Libs.App.Core.Contact>("Contact");
            ContactViewModel = new ContactViewModel(contact);
        }

        private void UpdateServiceContactInSettings()
        {
            Settings settings = LoadSettings();

            SetServiceContactInSettings(settings);
            PersistSettings(settings);
        }

        private Settings LoadSettings()
        {
            // With nothing stored, the contact is written onto a fresh default Settings, and those
            // defaults are then saved with it.
            return _settingsRepository.LoadSettings() ?? new Settings();
        }

        private void OnSetContact()
        {
            // Saving comes first, so the settings page is reached after the new contact is already
            // stored.
            UpdateServiceContactInSettings();
            // The leading slash makes the navigation absolute, replacing the stack with menu
            // wrapper, navigation root and settings page; the returned task is not awaited.
            NavigateAsync("/MenuViewWrapper/NavigationRootPage/SettingsPage");
        }

        private void PersistSettings(Settings settings)
        {
            _settingsRepository.SaveSettings(settings);
        }

        private void SetServiceContactInSettings(Settings settings)
        {
            // Every other setting keeps its loaded value.
            settings.ServiceContact = ContactViewModel.Contact;
        }
    }
}
