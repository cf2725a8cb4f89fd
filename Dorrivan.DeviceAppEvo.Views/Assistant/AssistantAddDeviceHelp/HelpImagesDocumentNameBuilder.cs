/*
 * Builds a help-image resource name; base "Premium" with language "de" gives
 * "PremiumHelpImages_DE.xml".
 */
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp
{
    internal class HelpImagesDocumentNameBuilder
    {
        public string BuildName(string baseName, Locale locale)
        {
            return baseName + "HelpImages_" + locale.Language.ToUpperInvariant() + ".xml";
        }
    }
}
