/*
 * Parses the element text as an optional integer for the named Device property. Blank text or the
 * literal "..." is stored as null instead of raising an error.
 */
using System;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class NullableIntElementParser : IDeviceInfoElementParser
    {
        private readonly ParseExceptionHelper _parseExceptionHelper;
        private readonly string _propertyName;

        public NullableIntElementParser(string propertyName,
                                        ParseExceptionHelper parseExceptionHelper)
        {
            _propertyName = propertyName;
            _parseExceptionHelper = parseExceptionHelper;
        }

        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            try
            {
                // The cast gives both branches the type int?; for example, "12" stores 12 and "  "
                // stores null.
                var value = HasEmptyValue(element) ? null : (int?) Int32.Parse(element.Value);

                originalDevice.SetPropertyValue(_propertyName, value);

                return originalDevice;
            }
            catch (Exception e)
            {
                throw _parseExceptionHelper.CreateParseException(e, element);
            }
        }

        private bool HasEmptyValue(XElement element)
        {
            // Whitespace-only text counts as empty, but "..." must match exactly, so " ... "
            // reaches Int32.Parse and throws.
            return string.IsNullOrWhiteSpace(element.Value) || element.Value.Equals("...");
        }
    }
}
