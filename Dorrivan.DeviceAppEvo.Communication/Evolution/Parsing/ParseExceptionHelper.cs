/*
 * Wraps a failure on one element into a ParseException whose message includes the element's XML
 * text, keeping the original exception as the inner exception.
 */
using System;
using System.Xml.Linq;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing
{
    internal class ParseExceptionHelper
    {
        public ParseException CreateParseException(Exception innerException, XElement element)
        {
            return new ParseException($"An exception occurred while parsing {element}", innerException);
        }
    }
}
