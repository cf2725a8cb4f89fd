namespace Dorrivan.DeviceAppEvo.Communication.Discovery
{
    public static class DiscoveryHelper
    {
        public static string RemovePortFromIpAddress(string ipAddress)
        {
            var ipAddressWithoutPort = ipAddress;

            var cutIndex = ipAddressWithoutPort.LastIndexOf(value: ":");

            if (cutIndex >= 0) ipAddressWithoutPort = ipAddressWithoutPort.Remove(cutIndex, ipAddressWithoutPort.Length - cutIndex);

            return ipAddressWithoutPort;
        }
    }
}
