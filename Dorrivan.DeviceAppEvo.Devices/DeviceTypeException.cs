/*
 * Thrown by DeviceTypeShorthandParser when a serial number contains no valid device type.
 */
using System;
namespace Dorrivan.DeviceAppEvo.Devices
{
    public class DeviceTypeException: Exception
    {
        public DeviceTypeException()
        {
        }
    }
}
