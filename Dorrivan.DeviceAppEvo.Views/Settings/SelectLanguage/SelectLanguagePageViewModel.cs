/*
 * Backs a language-selection page. Each navigation to the page turns every locale from the
 * available-locales provider into a LanguageViewModel and publishes them through Languages.
 * Tapping an item applies its locale through the updateable provider, shows a localized
 * confirmation and then navigates to the settings page. ItemTappedCommand stays null until the
 * InitializeCommands override runs.
 */
using Acr.UserDialogs;

using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;

using Prism.Navigation;

using System;
using System.Linq;

using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Settings.SelectLanguage
{
    public class SelectLanguagePageViewModel : ViewModelBase
    {
        #region Fields

        readonly IAvailableLocalesProvider _availableLocalesProvider;
        readonly IUpdateableLocaleProvider _updateableLocaleProvider;

        LanguageViewModel[] _languages;

        #endregion

        #region Ctor
        public SelectLanguagePageViewModel(INavigationService navigationService,
                                           IStringLocalizer stringLocalizer,
                                           IAvailableLocalesProvider availableLocalesProvider,
                                           IUpdateableLocaleProvider updateableLocaleProvider,
                                           IUserDialogs userDialogs
                                  )
                                  : base(
                                      navigationService,
                                      stringLocalizer,
                                      userDialogs
                                  )
        {
            _availableLocalesProvider = availableLocalesProvider;
            _updateableLocaleProvider = updateableLocaleProvider;

            // Languages is rebuilt on each navigation to the page, so it reflects the provider's
            // locales at that moment rather than at construction.
            NavigatingTo += OnNavigatingTo;
        }

        #endregion

        #region Properties

        public Command ItemTappedCommand { get; private set; }

        public LanguageViewModel[] Languages
        {
            get { return _languages; }
            private set { SetProperty(ref _languages, value); }
        }

        #endregion

        #region Baseclass Overrides

        protected override void InitializeCommands()
        {
            ItemTappedCommand = new Command(OnItemTapped);
        }

        #endregion

        #region Event Handler

        private void OnNavigatingTo(INavigationParameters navigationParameters)
        {
            Languages = _availableLocalesProvider
                .GetAvailableLocales()
                .Select((locale) =>
                {
                    return new LanguageViewModel(locale);
                })
                .ToArray();
        }

        #endregion

        #region callbacks

        /// <summary>
        /// Being async void, the handler returns to the Command at its first await, and the Command
        /// cannot await it.
        /// </summary>
        private async void OnItemTapped(object sender)
        {
            // A tap whose parameter is not a LanguageViewModel, including null, does nothing.
            if (sender is LanguageViewModel item)
            {
                _updateableLocaleProvider.SetLocale(item.Locale);

                // The locale is already applied when this alert shows, and navigation waits until
                // the user dismisses it.
                await UserDialogs.AlertAsync(this["LanguageSet"], string.Empty, "OK");
                // The leading '/' is Prism's absolute-navigation form, which replaces the
                // navigation stack instead of pushing onto it.
                await NavigateAsync("/MenuViewWrapper/NavigationRootPage/SettingsPage");
            }
        }

        #endregion
    }
}
