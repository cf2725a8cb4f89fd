/*
 * Sends seal-check records over TCP to an archive host whose IP address is kept by an address
 * provider. DetectMelaviewAsync finds that host by UDP broadcast and saves the sender's address.
 * The connection check and ArchiveSealChecksAsync read the address back through the provider on
 * every call. SetSealChecksToArchive must come first; archiving then writes each stored seal check
 * into its own in-memory stream, names it with the file name provider, and hands all of them to
 * the TCP sender. Results reach the caller through the supplied callbacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.Libs.App.Communication;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;

namespace Dorrivan.DeviceAppEvo.Communication.SealCheckArchiver
{
    public class SealCheckArchiver : ISealCheckArchiver
    {
        private readonly ITcpCommunicationSealChecks _tcpCommunicationSealChecks;
        private readonly IUdpCommunication _udpCommunication;
        private readonly IMelaviewIpAddressProvider _melaviewIpAddressProvider;
        private readonly ISealCheckWriterFactory _sealCheckWriterFactory;
        private readonly ISealCheckFileNameProvider _sealCheckFileNameProvider;
        private readonly LoggingHelper _loggingHelper;
        /// <summary>
        /// Held as given, not copied. It is enumerated several times (Any, two Count calls and the
        /// foreach), so a lazy query is evaluated anew each time.
        /// </summary>
        private IEnumerable<SealCheck> _sealChecksToArchive;

        public SealCheckArchiver(
            ISealCheckWriterFactory sealCheckWriterFactory,
            ISealCheckFileNameProvider sealCheckFileNameProvider,
            ITcpCommunicationSealChecks tcpCommunicationSealChecks,
            IUdpCommunication udpCommunication,
            IMelaviewIpAddressProvider melaviewIpAddressProvider)
        {
            _sealCheckWriterFactory = sealCheckWriterFactory;
            _sealCheckFileNameProvider = sealCheckFileNameProvider;
            _tcpCommunicationSealChecks = tcpCommunicationSealChecks;
            _udpCommunication = udpCommunication;
            _melaviewIpAddressProvider = melaviewIpAddressProvider;
            _loggingHelper = new LoggingHelper(statusMessage => { });
        }

        /// <summary>
        /// Valid means non-null and not IPAddress.None. The address is reloaded from the provider
        /// on each read.
        /// </summary>
        public bool HasValidMelaviewIpAddress => IsValidIpAddress(GetMelaviewIpAddress());


        public void SetSealChecksToArchive(IEnumerable<SealCheck> sealChecksToArchive)
        {
            _sealChecksToArchive = sealChecksToArchive;
        }

        public async Task<bool> ArchiveSealChecksAsync(Action onFinished, Action onCanceled, Action<SendSealCheckError> onError, CancellationToken cancellationToken)
        {
            var melaViewIpAddress = GetMelaviewIpAddress();
            // Returns false without invoking any callback when no valid address is stored or no
            // seal checks were set, so callers must handle false themselves.
            if (!IsValidIpAddress(melaViewIpAddress)
                || !HasSealChecksToArchive())
            {
                return false;
            }

            Debug.WriteLine($"Starting archiving of {_sealChecksToArchive.Count()} seal checks");
            // Every seal check is written out in memory before the transfer starts.
            var sealChecks = await GetSealCheckStreams(_sealChecksToArchive);

            await _tcpCommunicationSealChecks.TransmitSealChecksAsync(melaViewIpAddress,
                                                                      sealChecks,
                                                                      onFinished,
                                                                      onCanceled,
                                                                      onError,
                                                                      cancellationToken,
                                                                      10000);
            // Reached once TransmitSealChecksAsync completes. True means the transfer ran; whether
            // it finished, was cancelled or failed has already been reported through the
            // callbacks.
            Debug.WriteLine($"Finished archiving of {_sealChecksToArchive.Count()} seal checks");
            return true;
        }

        /// <summary>
        /// Archives the seal checks set before MELAview was connected; a cancel needs no callback.
        /// </summary>
        public Task ContinueArchiveAsync(Action onFinished, Action<SendSealCheckError> onError, CancellationToken cancellationToken)
        {
            // The bool result stays inside the task, so a caller awaiting this as a plain Task
            // cannot tell that nothing was sent.
            return ArchiveSealChecksAsync(onFinished, () => { }, onError, cancellationToken);
        }

        public Task CheckMelaviewConnectionAsync(Func<CancellationToken, Task> onConnected,
            Action onFailed,
            Action onCanceled,
            CancellationToken? cancellationToken = null)
        {
            var ipAddress = GetMelaviewIpAddress();
            // The stored address is passed on unchecked, even when it is null.
            return CheckMelaviewConnectionAsync(ipAddress, onConnected, onFailed, onCanceled, cancellationToken);
        }

        public async Task DetectMelaviewAsync(
            Func<CancellationToken, Task> onDetected,
            Action onFailed,
            Action onCanceled,
            CancellationToken? cancellationToken)
        {
            // onDetected runs inside this try, so a cancellation or failure inside the callback is
            // also routed to onCanceled or onFailed.
            try
            {
                // The null first argument and the value 10000 go to the UDP call as they stand. A
                // reply with a null or empty message is reported through onFailed.
                var broadcastAnswer = await _udpCommunication.SendBroadcastAndWaitForAnswerAsync(null, 10000, cancellationToken);

                if (string.IsNullOrEmpty(broadcastAnswer.Message))
                {
                    onFailed();
                    return;
                }

                // The address is saved before onDetected runs, so anything the callback does
                // through this class already uses the new address.
                _melaviewIpAddressProvider.SaveMelaviewIpAddress(broadcastAnswer.SenderAddress);

                // A null token is replaced with CancellationToken.None, so the callback always
                // receives a token.
                await onDetected(cancellationToken ?? CancellationToken.None);
            }
            catch (OperationCanceledException)
            {
                onCanceled();
            }
            catch (Exception ex)
            {
                LogException(ex);
                onFailed();
            }
        }

        /// <summary>
        /// Uses the caller's address instead of the stored one and passes 10000 as the last
        /// argument of the TCP check.
        /// </summary>
        public Task CheckMelaviewConnectionAsync(IPAddress ipAddress,
            Func<CancellationToken, Task> onConnected,
            Action onFailed,
            Action onCancelled,
            CancellationToken? cancellationToken)
        {
            return _tcpCommunicationSealChecks.CheckConnectionAsync(
                        ipAddress,
                        onConnected,
                        onFailed,
                        onCancelled,
                        cancellationToken,
                        10000);
        }

        private void LogException(Exception e)
        {
            _loggingHelper.LogStatusLine(e.ToString());
        }

        private IPAddress GetMelaviewIpAddress()
        {
            return _melaviewIpAddressProvider.LoadMelaviewIpAddress();
        }

        private bool IsValidIpAddress(IPAddress ipAddress)
        {
            return ipAddress != null
                    && !ipAddress.Equals(IPAddress.None);
        }

        private bool HasSealChecksToArchive()
        {
            return _sealChecksToArchive != null
                    && _sealChecksToArchive.Any();
        }

        /// <summary>
        /// Streams are built one at a time and returned undisposed, because the transfer still
        /// reads them.
        /// </summary>
        private async Task<IEnumerable<ArchivableSealCheck>> GetSealCheckStreams(IEnumerable<SealCheck> sealChecks)
        {
            var archivableSealChecks = new List<ArchivableSealCheck>();

            foreach (var sealCheck in sealChecks)
            {
                var archivableSealCheck = new ArchivableSealCheck
                {
                    Stream = await WriteSealCheckToStreamAsync(sealCheck),
                    FileName = _sealCheckFileNameProvider.GetFileName(sealCheck),
                };

                archivableSealChecks.Add(archivableSealCheck);
            }

            return archivableSealChecks;
        }

        private async Task<Stream> WriteSealCheckToStreamAsync(SealCheck sealCheck)
        {
            Stream stream = new MemoryStream();
            var writer = _sealCheckWriterFactory.CreateWriterFromStream(stream);
            await writer.WriteSealCheckAsync(sealCheck);
            // Rewinding lets the transfer read each stream from its first byte.
            stream.Seek(0, SeekOrigin.Begin);

            return stream;
        }
    }
}
