/*
 * Implements the UDP discovery contract without any network traffic. Both methods report one fixed
 * address with the text "Message" immediately and ignore the timeout, retry and cancellation
 * arguments. The shown code never raises NoAnswerReceived.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Communication.Contracts;

namespace Dorrivan.Libs.App.Communication.UdpCommunication
{
    internal class StaticIpStubbedUdpCommunication : IUdpCommunication
    {
        public async Task<BroadcastAnswer> SendBroadcastAndWaitForAnswerAsync(Action<IPAddress, string> answerReceivedAction = null,
            int timeout = 1000,
            CancellationToken? cancellationToken = null)
        {
            // The callback runs on a pool thread. The returned answer carries only the message,
            // and its SenderAddress stays null.
            await Task.Run(() =>
            {
                SendBroadcastAndWaitForAnswer(answerReceivedAction, timeout);
            });

            return new BroadcastAnswer
            {
                Message = "Message"
            };
        }

        public void SendBroadcastAndWaitForAnswer(Action<IPAddress, string> answerReceivedAction,
            int timeout = 1000,
            int retryAttempts = 10,
            int sleepDurationInMs = 1000)
        {
            // No answer is awaited: the callback, if given, is called once with the parsed fixed
            // address.
            answerReceivedAction?.Invoke(IPAddress.Parse("192.168.57.118"), "Message");
        }

        public event Action NoAnswerReceived;
    }
}
