using System;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing
{
    /// <summary>
    /// A device status report that could not be read.
    /// </summary>
    public class ParseException : Exception
    {
        public ParseException(string message)
            : base(message)
        {
        }

        public ParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
