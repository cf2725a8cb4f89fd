/*
 * Derives a device type shorthand from a serial number string.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    public interface IDeviceTypeShorthandParser
    {
        string ParseDeviceTypeFromSerialNumber(string serialNumber);
    }
}
