/*
 * Parses an element as a duration and stores it in the named Device property as a nullable
 * TimeSpan, returning the same device. A plain digit string counts as minutes, and anything else
 * goes through TimeSpan.Parse. Any failure is wrapped into a ParseException that names the
 * element.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class TimeSpanParser : IDeviceInfoElementParser
    {
        private readonly ParseExceptionHelper _exceptionHelper;

        private readonly string _propertyName;

        public TimeSpanParser(string propertyName,
                              ParseExceptionHelper exceptionHelper)
        {
            _propertyName = propertyName;
            _exceptionHelper = exceptionHelper;
        }

        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            try
            {
                TimeSpan timeSpan;

                var value = element.Value;

                // For example, "90" becomes 1 h 30 min, and "01:30:00" also becomes 1 h 30 min.
                // Text such as "1:30" takes the other branch and is read as hours and minutes.
                if (IsIntegerValue(value))
                    timeSpan = ParseMinutes(value);
                else
                    timeSpan = ParseTimeSpan(value);

                originalDevice.SetPropertyValue(_propertyName, (TimeSpan?) timeSpan);

                return originalDevice;
            }
            catch (Exception e)
            {
                throw _exceptionHelper.CreateParseException(e, element);
            }
        }

        private TimeSpan ParseTimeSpan(string value)
        {
            // Uses the current culture's formatting rules; text that no TimeSpan format accepts
            // throws here.
            return TimeSpan.Parse(value);
        }

        private TimeSpan ParseMinutes(string value)
        {
            var minutes = int.Parse(value);

            return TimeSpan.FromMinutes(minutes);
        }

        private bool IsIntegerValue(string value)
        {
            var pattern = @"^\d+$";

            return Regex.IsMatch(value, pattern);
        }
    }
}
