/*
 * Turns an XML device-info stream into a Device. The root element's type and version attributes
 * give the device family and protocol version. Each child element goes to the element parser
 * registered under its local name, and unknown names go to the null-object parser. Every element
 * parser receives the current device and returns the one handed to the next, so children are
 * applied in document order. The serial number is built last from three parsed fields. Per-call
 * state lives in fields that each call overwrites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing
{
    internal class DeviceInfoParser : IDeviceInfoParser
    {
        private readonly IDeviceInfoElementParser _nullObjectElementParser;

        private readonly Dictionary<string, IDeviceInfoElementParser> _parsers;
        /// <summary>
        /// Both fields hold the state of the parse in progress and are replaced at the start of
        /// each ParseFromStream.
        /// </summary>
        private Device _deviceResult;
        private XElement _rootNode;

        public DeviceInfoParser(Dictionary<string, IDeviceInfoElementParser> deviceInfoElementParsers,
                                IDeviceInfoElementParser nullObjectElementParser)
        {
            _parsers = deviceInfoElementParsers;
            _nullObjectElementParser = nullObjectElementParser;
        }

        public Device ParseFromStream(Stream stream)
        {
            try
            {
                // Stream.Length is read first, so the stream must support seeking; an empty stream
                // fails with ParseException before any XML is read.
                ValidateStream(stream);
                LoadDocument(stream);
                CreateDeviceResult();

                ParseMetadata();
                ParseElements();

                // Concatenates year, type shorthand, and manufacturing number padded to four
                // digits; for example, year 19, shorthand "AB" and number 42 give "19AB0042".
                _deviceResult.SerialNumber = $"{_deviceResult.ManufacturingYear}" +
                                             $"{_deviceResult.TypeShorthand}" +
                                             $"{_deviceResult.ManufacturingNumber:D4}";

                return _deviceResult;
            }
            catch (XmlException ex)
            {
                // Only XmlException is wrapped here; ParseException from element parsers and any
                // other exception propagate unchanged.
                throw new ParseException(message: "XML is not valid", innerException: ex);
            }
        }

        private static string LoadText(Stream stream)
        {
            string xmlText;
            using (var memoryStream = new MemoryStream())
            {
                // The asynchronous copy is waited on synchronously, so a failure surfaces as an
                // AggregateException. Copying starts at the stream's current position.
                stream.CopyToAsync(memoryStream)
                      .Wait();
                // Bytes are always decoded as UTF-8, whatever encoding the XML declaration names.
                xmlText = Encoding.UTF8.GetString(memoryStream.ToArray());
            }

            return xmlText;
        }

        private static void ValidateStream(Stream stream)
        {
            if (stream.Length == 0)
                throw new ParseException(message: "Stream may not be empty");
        }

        private void CreateDeviceResult()
        {
            _deviceResult = new Device();
        }

        private XAttribute GetMandatoryAttribute(string attributeName)
        {
            // Only root attributes are checked; a missing one throws a ParseException such as
            // "version attribute is missing".
            var attribute = _rootNode.Attribute(attributeName);

            if (attribute == null)
                throw new ParseException(attributeName + " attribute is missing");

            return attribute;
        }

        private IDeviceInfoElementParser GetParser(string elementName)
        {
            if (_parsers.ContainsKey(elementName))
                return _parsers[elementName];

            return _nullObjectElementParser;
        }

        private void LoadDocument(Stream stream)
        {
            var xmlText = LoadText(stream);

            // Bare ampersands would make XDocument.Parse throw, so they are escaped first. The
            // five named entity references are left as they are.
            xmlText = ReplaceAmpersand(xmlText);

            var xml = XDocument.Parse(xmlText);
            _rootNode = xml.Root;
        }

        private string ReplaceAmpersand(string text)
        {
            // Each replacement also puts a space before the "&amp;", so "A&B" reads as "A &B".
            return Regex.Replace(text, "&(?!(amp;|lt;|gt;|quot;|apos;))", " &amp;");
        }

        private void ParseElements()
        {
            foreach (var element in _rootNode.Elements())
            {
                // Matching uses the local name only, so any namespace prefix is ignored.
                var parser = GetParser(element.Name.LocalName);

                _deviceResult = parser.ParseDeviceInfoElement(element, _deviceResult);
            }
        }

        private void ParseMetadata()
        {
            // Type is read before version, so a root lacking both reports the type attribute.
            ParseType();
            ParseProtocolVersion();
        }

        private void ParseProtocolVersion()
        {
            var protocolAttribute = GetMandatoryAttribute(attributeName: "version");
            _deviceResult.ProtocolVersion = protocolAttribute.Value;
        }

        private void ParseType()
        {
            var typeAttribute = GetMandatoryAttribute(attributeName: "type");
            _deviceResult.DeviceFamily = typeAttribute.Value;
        }
    }
}
