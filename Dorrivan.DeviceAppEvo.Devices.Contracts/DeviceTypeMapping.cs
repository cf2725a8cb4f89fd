/*
 * Immutable record pairing a device type's shorthand and troubleshooting shorthand with its full
 * type name, fixed once in the constructor.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    public class DeviceTypeMapping
    {
        public DeviceTypeMapping(string shorthand, string fullTypeName, string troubleshootingShorthand)
        {
            Shorthand = shorthand;
            FullTypeName = fullTypeName;
            TroubleshootingShorthand = troubleshootingShorthand;
        }

        public string FullTypeName { get; }

        public string Shorthand { get; }

        public string TroubleshootingShorthand { get; }
    }
}
