/*
 * Event data that pairs a received device list with an IP address.
 */
using System.Collections.Generic;
using System.Net;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    public class DevicesReceivedEventArgs
    {
        public List<Device> Devices { get; set; }
        public IPAddress IpAddress { get; set; }
    }
}
