/*
 * Parses the element text as a 32-bit integer, stores it in the named Device property, and returns
 * the device it was given. Empty text, non-digit text and values outside Int32's range throw, and
 * the helper wraps the error into a ParseException naming the element.
 */
using System;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class IntElementParser : IDeviceInfoElementParser
    {
        private readonly ParseExceptionHelper _parseExceptionHelper;

        private readonly string _propertyName;

        public IntElementParser(string propertyName,
                                ParseExceptionHelper parseExceptionHelper)
        {
            _propertyName = propertyName;
            _parseExceptionHelper = parseExceptionHelper;
        }

        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            try
            {
                originalDevice.SetPropertyValue(_propertyName, Int32.Parse(element.Value));

                return originalDevice;
            }
            catch (Exception e)
            {
                throw _parseExceptionHelper.CreateParseException(e, element);
            }
        }
    }
}
