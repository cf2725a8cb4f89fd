/*
 * Pairs a broadcast reply message with the IP address that sent it.
 */
using System.Net;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    public struct BroadcastAnswer
    {
        public string Message { get; set; }
        public IPAddress SenderAddress { get; set; }
    }
}
