/*
 * True when the connectivity plugin lists WiFi among the current connection types; this shows a
 * Wi-Fi link, not that the internet is reachable.
 */
using System.Linq;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace Dorrivan.Libs.App.SystemServices
{
    public class WiFiConnectionChecker : IWiFiConnectionChecker
    {
        public WiFiConnectionChecker()
        {
        }

        public bool IsConnected()
        {
            return CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi);
        }
    }
}
