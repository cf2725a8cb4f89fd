/*
 * Contract for creating device info parser instances.
 */
namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing
{
    public interface IDeviceInfoParserFactory
    {
        IDeviceInfoParser Create();
    }
}
