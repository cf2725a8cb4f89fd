/*
 * Turns a mappings XML document into DeviceTypeMapping objects, one per "Device" element directly
 * under the root. The elements are parsed lazily by an iterator and ParseFromXDocument forces it
 * with ToArray, so a missing-attribute exception surfaces from that call and no partial array is
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceMappingParser
    {
        private readonly DeviceMappingExceptionHelper _exceptionHelper;

        public DeviceMappingParser(DeviceMappingExceptionHelper exceptionHelper)
        {
            _exceptionHelper = exceptionHelper;
        }

        public DeviceTypeMapping[] ParseFromXDocument(XDocument input)
        {
            IEnumerable<XElement> deviceElements = GetAllDeviceMappingElements(input);
            return ParseFromElements(deviceElements).ToArray();
        }

        private static IEnumerable<XElement> GetAllDeviceMappingElements(XDocument input)
        {
            // A document without a root yields an empty array rather than an error.
            return input.Root?.Elements("Device") ?? Enumerable.Empty<XElement>();
        }

        private IEnumerable<DeviceTypeMapping> ParseFromElements(IEnumerable<XElement> elements)
        {
            foreach (var element in elements)
            {
                yield return ParseFromElement(element);
            }
        }

        private DeviceTypeMapping ParseFromElement(XElement element)
        {
            string shorthand = GetAttributeValue(element, "shorthand", true);
            // type is optional and becomes null when absent.
            string fullTypeName = GetAttributeValue(element, "type");
            // Without troubleshootingShorthand the plain shorthand is used, so a lookup by either
            // key finds the element.
            string troubleshootingShorthand = GetAttributeValue(element, "troubleshootingShorthand") ?? shorthand;

            return new DeviceTypeMapping(shorthand, fullTypeName, troubleshootingShorthand);
        }

        private string GetAttributeValue(XElement element, string attributeName, bool mandatory = false)
        {
            XAttribute attribute = element.Attribute(attributeName);
            if (mandatory && attribute == null)
            {
                // The helper always throws, so the return below is reached only when the attribute
                // exists or is optional.
                _exceptionHelper.ThrowForMissingMandatoryAttribute(attributeName);
            }

            return attribute?.Value;
        }
    }
}
