/*
 * Stores the element's text, trimmed of surrounding whitespace, in the named Device property and
 * returns the same device.
 */
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class StringElementParser : IDeviceInfoElementParser
    {
        private readonly string _propertyName;

        public StringElementParser(string propertyName)
        {
            _propertyName = propertyName;
        }

        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            // XElement.Value joins the text of all descendant nodes, so the text of nested child
            // elements is included.
            var text = element.Value.Trim();
            originalDevice.SetPropertyValue(_propertyName, text);

            return originalDevice;
        }
    }
}
