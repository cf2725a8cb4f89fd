/*
 * Contract for parsing an XML element into a device, given the original device it starts from.
 */
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal interface IDeviceInfoElementParser
    {
        Device ParseDeviceInfoElement(XElement element, Device originalDevice);
    }
}
