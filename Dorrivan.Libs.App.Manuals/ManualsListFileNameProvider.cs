/*
 * Builds the manuals list file name from the locale's language in upper case, so language "de"
 * yields Manuals_DE.xml.
 */
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Manuals.Contracts;

namespace Dorrivan.Libs.App.Manuals
{
    internal class ManualsListFileNameProvider : IManualsListFileNameProvider
    {
        public string GetFileName(Locale locale)
        {
            return $"Manuals_{locale.Language.ToUpperInvariant()}.xml";
        }
    }
}
