/*
 * Extends the locale provider with setting, refreshing, and a LocaleChanged event passing a
 * Locale.
 */
using System;


namespace Dorrivan.Libs.App.Globalization.Contracts
{
    public interface IUpdateableLocaleProvider : ILocaleProvider
    {
        event Action<Locale> LocaleChanged;

        void SetLocale(Locale locale);

        void RefreshLocale();
    }
}
