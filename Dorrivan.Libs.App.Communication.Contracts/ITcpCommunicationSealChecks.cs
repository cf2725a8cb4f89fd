/*
 * Contract for TCP work with seal checks: checking a connection first, then sending seal checks,
 * reporting the outcome through callbacks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    public interface ITcpCommunicationSealChecks
    {
        /// <summary>
        /// onConnected receives a CancellationToken so that work done after connecting can still be
        /// cancelled.
        /// </summary>
        Task CheckConnectionAsync(IPAddress remoteIpAddress, Func<CancellationToken, Task> onConnected, Action onFailed, Action onCanceled, CancellationToken? cancellationToken = null, int timeoutInMilliseconds = 10000);
        /// <summary>
        /// Here cancellationToken has no default, so every caller passes one, even if it is null.
        /// </summary>
        Task TransmitSealChecksAsync(IPAddress remoteIpAddress, IEnumerable<ArchivableSealCheck> sealchecksToTransmit, Action onFinished, Action onCanceled, Action<SendSealCheckError> onError, CancellationToken? cancellationToken, int timeoutInMs = 10000);
    }

    /// <summary>
    /// Lists the reasons that TransmitSealChecksAsync hands to its onError callback.
    /// </summary>
    public enum SendSealCheckError
    {
        Unknown,
        CommunicationError,
        MelaviewError,
        HostTimeout,
        RejectedBecauseOtherCommandIsProcessing
    }
}
