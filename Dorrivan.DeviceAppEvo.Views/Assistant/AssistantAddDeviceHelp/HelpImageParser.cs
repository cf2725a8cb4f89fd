/*
 * Builds a HelpImage from one XML element by taking its image and text attributes. When the
 * localize attribute parses as true, the text is used as a key for the string localizer. A missing
 * attribute gives a null value.
 */
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Xml.Linq;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp
{
    internal class HelpImageParser
    {
        private readonly IStringLocalizer _stringLocalizer;

        public HelpImageParser(IStringLocalizer stringLocalizer)
        {
            _stringLocalizer = stringLocalizer;
        }

        public HelpImage ParseFromXElement(XElement element)
        {
            var localize = GetBool(element, "localize");

            var rawText = element.Attribute("text")?.Value;

            var text = localize ? Localize(rawText) : rawText;

            return new HelpImage
            {
                Image = element.Attribute("image")?.Value,
                Text = text
            };
        }

        /// <summary>
        /// A missing or unparsable attribute counts as false; bool.TryParse ignores case, so "True"
        /// works but "yes" or "1" gives false.
        /// </summary>
        private bool GetBool(XElement element, string attributeName)
        {
            var attribute = element.Attribute(attributeName);

            if (attribute != null && bool.TryParse(attribute.Value, out var result))
            {
                return result;
            }

            return false;
        }

        private string Localize(string key)
        {
            return _stringLocalizer.GetString(key);
        }
    }
}
