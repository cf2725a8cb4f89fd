// Stand-in for Xam.Plugin.Connectivity: the active links, read from the network the phone host sets (Xamarin.Essentials.Connectivity.SetNetwork).
using System.Collections.Generic;
using System.Linq;
using Plugin.Connectivity.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        /// <summary>
        /// Besides WiFi and Cellular every profile reads as Desktop; the plugin has Bluetooth and
        /// Other.
        /// </summary>
        public IEnumerable<ConnectionType> ConnectionTypes =>
            Xamarin.Essentials.Connectivity.ConnectionProfiles.Select(profile =>
                profile == ConnectionProfile.WiFi ? ConnectionType.WiFi
                : profile == ConnectionProfile.Cellular ? ConnectionType.Cellular
                : ConnectionType.Desktop).ToArray();
    }
}
