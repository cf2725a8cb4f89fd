using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Communication.Contracts;

namespace Dorrivan.DeviceAppEvo.Communication.Contracts
{
    /// <summary>
    /// Archives seal checks on MELAview and finds or checks the MELAview to archive on.
    /// </summary>
    public interface ISealCheckArchiver
    {
        bool HasValidMelaviewIpAddress { get; }

        void SetSealChecksToArchive(IEnumerable<SealCheck> sealChecksToArchive);

        /// <summary>
        /// Returns false, calling nothing, while no MELAview address is stored or nothing is set to
        /// archive.
        /// </summary>
        Task<bool> ArchiveSealChecksAsync(Action onFinished, Action onCanceled, Action<SendSealCheckError> onError, CancellationToken cancellationToken);

        /// <summary>
        /// Archives the seal checks set earlier, once MELAview has been connected.
        /// </summary>
        Task ContinueArchiveAsync(Action onFinished, Action<SendSealCheckError> onError, CancellationToken cancellationToken);

        Task CheckMelaviewConnectionAsync(Func<CancellationToken, Task> onConnected, Action onFailed, Action onCanceled, CancellationToken? cancellationToken = null);

        Task CheckMelaviewConnectionAsync(IPAddress ipAddress, Func<CancellationToken, Task> onConnected, Action onFailed, Action onCancelled, CancellationToken? cancellationToken);

        Task DetectMelaviewAsync(Func<CancellationToken, Task> onDetected, Action onFailed, Action onCanceled, CancellationToken? cancellationToken);
    }
}
