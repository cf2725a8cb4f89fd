/*
 * Raised by DeviceMappingExceptionHelper for a missing mandatory attribute or an unknown
 * shorthand.
 */
using System;
namespace Dorrivan.DeviceAppEvo.Devices
{
    public class DeviceMappingException: Exception
    {
        public DeviceMappingException(string message) : base(message)
        {
        }
    }
}
