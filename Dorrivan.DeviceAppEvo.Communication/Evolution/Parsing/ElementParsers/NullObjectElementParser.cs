/*
 * Used for element names without a registered parser; it returns the device unchanged, so those
 * elements are ignored.
 */
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class NullObjectElementParser : IDeviceInfoElementParser
    {
        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            return originalDevice;
        }
    }
}
