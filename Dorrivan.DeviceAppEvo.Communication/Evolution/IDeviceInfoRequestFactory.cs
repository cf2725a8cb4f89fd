/*
 * Contract for creating a device info request for a given host.
 */
namespace Dorrivan.DeviceAppEvo.Communication.Evolution
{
    public interface IDeviceInfoRequestFactory
    {
        IDeviceInfoRequest CreateRequest(string host);
    }
}
