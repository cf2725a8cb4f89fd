/*
 * Contract for UDP broadcasts that wait for a reply, in an async form and a blocking form.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    public interface IUdpCommunication
    {
        event Action NoAnswerReceived;

        /// <summary>
        /// The reply comes back as a BroadcastAnswer, and each reply is also passed to the optional
        /// callback.
        /// </summary>
        Task<BroadcastAnswer> SendBroadcastAndWaitForAnswerAsync(Action<IPAddress, string> answerReceivedAction = null, int timeout = 1000, CancellationToken? cancellationToken = null);
        /// <summary>
        /// The blocking form retries, by default 10 times with 1000 ms pauses.
        /// </summary>
        void SendBroadcastAndWaitForAnswer(Action<IPAddress, string> answerReceivedAction, int timeout = 1000, int retryAttempts = 10, int sleepDurationInMs = 1000);
    }
}
