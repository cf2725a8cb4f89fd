/*
 * Declares an exception that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution
{
    public class DeviceInfoRequestException : Exception
    {
        /// <summary>
        /// The cause stays reachable through InnerException.
        /// </summary>
        public DeviceInfoRequestException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public DeviceInfoRequestException(string message) : base(message)
        {
        }
    }
}
