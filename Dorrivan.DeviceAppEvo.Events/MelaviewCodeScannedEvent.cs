/*
 * Declares a Prism pub/sub event whose payload is a list of IP addresses.
 */
using System.Collections.Generic;
using System.Net;
using Prism.Events;

namespace Dorrivan.DeviceAppEvo.Events
{
    /// <summary>
    /// Publishing this event through Prism's event aggregator hands the address list to its
    /// subscribers.
    /// </summary>
    public class MelaviewCodeScannedEvent : PubSubEvent<List<IPAddress>> { }
}
