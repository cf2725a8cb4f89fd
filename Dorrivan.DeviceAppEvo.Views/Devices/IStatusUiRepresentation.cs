/*
 * Turns a device into the image source string and the text shown for its status.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Views.Devices
{
    public interface IStatusUiRepresentation
    {
        string StatusImageSource(Device device);
        string StatusText(Device device);
    }
}
