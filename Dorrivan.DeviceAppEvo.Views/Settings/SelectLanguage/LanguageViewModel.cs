/*
 * Wraps a Locale for a language list, exposing the locale and its name, which is read from it on
 * every access.
 */
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Settings.SelectLanguage
{
    public class LanguageViewModel
    {
        public LanguageViewModel(Locale locale)
        {
            Locale = locale;
        }

        public Locale Locale { get; }
        public string Name => Locale.Name;
    }
}
