/*
 * Parses the element text as a float with German number formatting, stores it in the named Device
 * property, and returns the same device. A failure while parsing or while setting the property is
 * wrapped into a ParseException that names the element.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class FloatElementParser : IDeviceInfoElementParser
    {
        private readonly ParseExceptionHelper _exceptionHelper;

        private readonly string _propertyName;

        public FloatElementParser(string propertyName,
                                  ParseExceptionHelper exceptionHelper)
        {
            _propertyName = propertyName;
            _exceptionHelper = exceptionHelper;
        }

        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            try
            {
                // The German culture uses a comma for decimals and a dot for grouping, so "2,5"
                // gives 2.5 while "2.5" gives 25.
                var floatValue = float.Parse(element.Value, CultureInfo.GetCultureInfo("de-DE"));
                originalDevice.SetPropertyValue(_propertyName, floatValue);

                return originalDevice;
            }
            catch (Exception e)
            {
                throw _exceptionHelper.CreateParseException(e, element);
            }
        }
    }
}
