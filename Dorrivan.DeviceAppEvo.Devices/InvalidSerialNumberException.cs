/*
 * Thrown by DeviceTypeShorthandParser when a serial number doesn't match its type's pattern.
 */
using System;
namespace Dorrivan.DeviceAppEvo.Devices
{
    public class InvalidSerialNumberException: Exception
    {
        public InvalidSerialNumberException()
        {
        }
    }
}
