/*
 * Parses the element text as a day.month.year date and stores it in the named Device property.
 * Unlike the other element parsers here, it writes to the object returned by Copy() and returns
 * that object rather than the device it was given.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class DateElementParser : IDeviceInfoElementParser
    {
        private readonly ParseExceptionHelper _parseExceptionHelper;

        private readonly string _propertyName;

        public DateElementParser(string propertyName, ParseExceptionHelper parseExceptionHelper)
        {
            _propertyName = propertyName;
            _parseExceptionHelper = parseExceptionHelper;
        }

        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            try
            {
                var result = originalDevice.Copy();

                // The format is exact and culture-invariant: "05.03.2021" parses, while "5.3.2021"
                // or "2021-03-05" throw, and the helper wraps the error.
                var date = DateTime.ParseExact(element.Value, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                result.SetPropertyValue(_propertyName, date);

                return result;
            }
            catch (Exception e)
            {
                throw _parseExceptionHelper.CreateParseException(e, element);
            }
        }
    }
}
