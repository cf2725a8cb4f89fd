/*
 * Looks up a DeviceTypeMapping by shorthand or by troubleshooting shorthand.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    public interface IDeviceTypeMapper
    {
        DeviceTypeMapping GetMappingByShorthand(string typeShorthand);

        DeviceTypeMapping GetMappingByTroubleshootingShorthand(string typeShorthand);
    }
}   
