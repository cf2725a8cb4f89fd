/*
 * Builds a default designation from device type and serial number, given existing devices.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface IUniqueDeviceDesignationProvider
    {
        string GetDefaultDeviceDesignation(string deviceType, string serialNumber, Device[] existingDevices);
    }
}
