/*
 * Picks the app's locale from the language stored in settings, or else from the system locale, and
 * then matches it against the available locales by language. If nothing matches, the available
 * locale marked as default is used. SetLocale saves a new language and raises LocaleChanged only
 * when the language differs from the stored one. RefreshLocale raises the event again from the
 * "Language" setting or the system locale.
 */
using System;
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Linq;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Globalization
{
	public class SettingsUpdateableLocaleProvider : IUpdateableLocaleProvider
	{
		private readonly ISettingsRepository _settingsRepository;
		private readonly IAvailableLocalesProvider _availableLocalesProvider;
		private readonly ILocaleProvider _systemLocaleProvider;

		public SettingsUpdateableLocaleProvider(ILocaleProvider systemLocaleProvider, ISettingsRepository settingsRepository, IAvailableLocalesProvider availableLocalesProvider)
		{
			_settingsRepository = settingsRepository;
			_availableLocalesProvider = availableLocalesProvider;
			_systemLocaleProvider = systemLocaleProvider ?? throw new ArgumentNullException(nameof(systemLocaleProvider));
		}
		public event Action<Locale> LocaleChanged;

		public Locale GetLocale()
		{
			var localeFromSettings = GetLocaleFromSettings();
			var systemLocale = _systemLocaleProvider.GetLocale();
			var availableLocales = _availableLocalesProvider.GetAvailableLocales();

			return GetEffectiveLocale(localeFromSettings, systemLocale, availableLocales);
		}

		public void SetLocale(Locale locale)
		{
			// Only Language is compared, so a locale that differs only in other fields is neither
			// saved nor announced. A missing settings record always counts as a change.
			if (!HasChangedLanguage(locale)) { return; }
			UpdateLanguageInSettings(locale);
			InvokeLocaleChanged(locale);
		}

		public void RefreshLocale()
		{
			var language = _settingsRepository.GetValue<string>("Language");
			// Unlike GetLocale, this locale is built straight from the raw setting and is not
			// matched against the available locales.
			if(language != null) { InvokeLocaleChanged(Locale.Create(language, null)); }
			else {InvokeLocaleChanged(_systemLocaleProvider.GetLocale()); }
		}

		protected virtual void InvokeLocaleChanged(Locale locale) {LocaleChanged?.Invoke(locale);}

		/// <summary>
		/// Blank or whitespace values yield null, so GetEffectiveLocale falls back to the system
		/// locale.
		/// </summary>
		private static Locale ParseLocaleStringOrNull(string s) { Locale locale = null; if (!string.IsNullOrWhiteSpace(s)) {locale = Locale.Parse(s);} return locale; }

		private void UpdateLanguageInSettings(Locale locale)
		{
			// When no settings exist yet, a fresh object is created so the language is still
			// saved.
			var settings = _settingsRepository.LoadSettings() ?? new Core.Settings();
			settings.Language = locale.Language;
			_settingsRepository.SaveSettings(settings);
		}

		private bool HasChangedLanguage(Locale locale)
		{
			var settings = _settingsRepository.LoadSettings();
			return settings == null || locale.Language != settings.Language;
		}

		private Locale GetEffectiveLocale(Locale localeFromSettings, Locale systemLocale, Locale[] availableLocales)
		{
			var localeToCheck = localeFromSettings ?? systemLocale;

			var effectiveLocale = availableLocales.FirstOrDefault(l =>
				l.Language == localeToCheck.Language);

			if (effectiveLocale != null) return effectiveLocale;

			// First throws InvalidOperationException when no locale matched and none is marked
			// IsDefault.
			return availableLocales.First(l => l.IsDefault);
		}

		private Locale GetLocaleFromSettings() => ParseLocaleStringOrNull(GetLocaleStringFromSettings());

		private string GetLocaleStringFromSettings() => _settingsRepository.LoadSettings()?.Language;
	}
}
