/*
 * Builds and throws DeviceMappingException with a fixed message; both methods always throw, e.g.
 * ThrowForMissingMandatoryAttribute("shorthand") gives "Attribute is mandatory: shorthand.".
 */
namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceMappingExceptionHelper
    {
        public DeviceMappingExceptionHelper()
        {
        }

        public void ThrowForMissingMandatoryAttribute(string attributeName)
        {
            throw new DeviceMappingException("Attribute is mandatory: " + attributeName + ".");
        }

        public void ThrowForShorthandNotAvailable(string typeShorthand)
        {
            throw new DeviceMappingException("Type shorthand is not available: " + typeShorthand + ".");
        }
    }
}
