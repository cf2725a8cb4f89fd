/*
 * Answers the settings page's locale request: on GetLocale, the current locale is read from the
 * updateable provider and passed back through OnHasLocale, which is skipped when no view model is
 * attached.
 */
using Dorrivan.DeviceAppEvo.Views.Settings;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo {
	internal class LocaleIntegrations : Integration<SettingsPageViewModel> {
		private readonly IUpdateableLocaleProvider _localeProvider;

		public LocaleIntegrations(IUpdateableLocaleProvider localeProvider) {
			_localeProvider = localeProvider;
		}

		protected override void SubscribeEvents(SettingsPageViewModel viewModel) {
			viewModel.GetLocale += OnGetLocale;
		}

		protected override void UnsubscribeEvents(SettingsPageViewModel viewModel) {
			viewModel.GetLocale -= OnGetLocale;
		}

		private void OnGetLocale() {
			var locale = _localeProvider.GetLocale();
			ViewModel?.OnHasLocale(locale);
		}
	}
}
