/*
 * Builds a Locale from the two-letter language code of the current UI culture, with no name,
 * reading the culture again on every call.
 */
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Globalization;

namespace Dorrivan.Libs.App.Globalization
{
    public class LocaleProvider : ILocaleProvider
    {
        public LocaleProvider()
        {
        }

        public Locale GetLocale()
        {
            return Locale.Create(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, null);
        }
    }
}
