/*
 * Turns a manuals list XML document into Manual objects, one per Manual element under the root,
 * filled from its deviceTypeName, fileName and fileSize attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Manuals.Contracts;

namespace Dorrivan.Libs.App.Manuals
{
    internal class ManualsListParser : IManualsListParser
    {
        public IEnumerable<Manual> ParseManuals(XDocument document)
        {
            // ToArray parses every element at once, so a bad fileSize throws here rather than
            // later, during enumeration.
            var manuals = document.Root?
                .Elements("Manual")
                .Select(ParseManualFromElement)
                .ToArray();

            // A document without a root element yields an empty sequence instead of null.
            return manuals ?? Enumerable.Empty<Manual>();
        }

        private static Manual ParseManualFromElement(XElement element)
        {
            var manual = new Manual
            {
                DeviceTypeName = GetStringAttributeValue(element, "deviceTypeName"),
                FileName = GetStringAttributeValue(element, "fileName")
            };
            manual.FileSize = GetIntAttribute(element, "fileSize");

            return manual;
        }

        private static string GetStringAttributeValue(XElement element, string attributeName)
        {
            var attribute = element.Attribute(attributeName);

            return attribute?.Value ?? string.Empty;
        }

        private static long GetIntAttribute(XElement element, string attributeName)
        {
            var attribute = element.Attribute(attributeName);

            // A missing fileSize attribute gives 0, but a present one must be a valid integer or
            // long.Parse throws.
            return attribute != null
                ? long.Parse(attribute.Value)
                : 0;
        }
    }
}
