/*
 * Asynchronously yields a designator from a device's type shorthand and serial number.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using System.Threading.Tasks;

    public interface IDeviceDesignatorProvider
    {
        Task<string> GetDesignatorAsync(string deviceTypeShorthand, string deviceSerialNumber);
    }
}   
