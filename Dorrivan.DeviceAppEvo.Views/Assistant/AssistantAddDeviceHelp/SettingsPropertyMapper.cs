/*
 * Maps a device type name to the name of the settings property that disables connectivity help for
 * that type.
 */
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp
{
    internal static class SettingsPropertyMapper
    {
        private static readonly Dictionary<string, string> DeviceTypesToSettingsProperties = new Dictionary<string, string>
        {
            { "MELAtherm",  "DisableMelathermConnectivityHelp" },
            { "Premium",    "DisablePremiumConnectivityHelp" },
            { "MELAview",   "DisableMelaviewConnectivityHelp" },
        };

        public static string GetDisableHelpPropertyForType(string deviceType)
        {
            // Keys are case-sensitive; any other type throws KeyNotFoundException, and null throws
            // ArgumentNullException.
            return DeviceTypesToSettingsProperties[deviceType];
        }
    }
}
