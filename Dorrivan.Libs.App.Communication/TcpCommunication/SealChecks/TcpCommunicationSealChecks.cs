/*
 * Sends archived seal check files to a remote host over TCP in a command and answer exchange.
 * TransmitSealChecksAsync stores the files and callbacks in fields, connects, and sends the
 * transmit command. The host's reply arrives through OnAnswerReceived: "OK" starts sending every
 * file, and "NOK" reports a rejection. CheckConnectionAsync only connects and passes the
 * cancellation token to the caller's callback. The fields are shared across calls, so a
 * transmission started before an earlier answer arrives replaces the pending files and callbacks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Communication.Contracts;

namespace Dorrivan.Libs.App.Communication.TcpCommunication.SealChecks
{
    public class TcpCommunicationSealChecks : ITcpCommunicationSealChecks
    {
        private readonly TcpCommunication _tcpCommunication;
        /// <summary>
        /// These three fields are set by TransmitSealChecksAsync and read only later, when the
        /// host's answer comes in.
        /// </summary>
        private IEnumerable<ArchivableSealCheck> _archivableSealChecks;
        private Action _onTransmissionFinished;
        private Action<SendSealCheckError> _onTransmissionError;

        public TcpCommunicationSealChecks(int port = 12345, Action<string> writeStatusLineAction = null)
        {
            _tcpCommunication = new TcpCommunication(port, writeStatusLineAction);
            _tcpCommunication.AnswerReceived += OnAnswerReceived;
        }

        public async Task CheckConnectionAsync(IPAddress remoteIpAddress, Func<CancellationToken, Task> onConnected,
            Action onFailed, Action onCanceled, CancellationToken? cancellationToken = null,
            int timeoutInMilliseconds = 10000)
        {
            if (remoteIpAddress == null)
            {
                throw new ArgumentNullException(nameof(remoteIpAddress));
            }

            if (onConnected == null)
            {
                throw new ArgumentNullException(nameof(onConnected));
            }

            if (onFailed == null)
            {
                throw new ArgumentNullException(nameof(onFailed));
            }

            if (onCanceled == null)
            {
                throw new ArgumentNullException(nameof(onCanceled));
            }

            // Zero retry attempts and zero sleep, so only the timeout bounds the connection
            // attempt.
            PolicyConfiguration policyConfiguration =
                new PolicyConfiguration(0, 0, timeoutInMilliseconds, false);
            await _tcpCommunication.ConnectWithRetryAsync(
                remoteIpAddress,
                closureCancellationToken =>
                {
                    // This empty hook runs before the caller's callback on every successful
                    // connection.
                    OnCheckConnectionSuccessful();
                    return onConnected(closureCancellationToken);
                }, onCanceled, onFailed, policyConfiguration, cancellationToken);
        }

        public async Task TransmitSealChecksAsync(IPAddress remoteIpAddress,
            IEnumerable<ArchivableSealCheck> sealchecksToTransmit, Action onFinished, Action onCanceled,
            Action<SendSealCheckError> onError, CancellationToken? cancellationToken, int timeoutInMs = 10000)
        {
            if (remoteIpAddress == null)
            {
                throw new ArgumentNullException(nameof(remoteIpAddress));
            }
            if (onFinished == null)
            {
                throw new ArgumentNullException(nameof(onFinished));
            }

            if (onCanceled == null)
            {
                throw new ArgumentNullException(nameof(onCanceled));
            }

            if (onError == null)
            {
                throw new ArgumentNullException(nameof(onError));
            }

            // The file list is checked last, after the callbacks, and stored before connecting so
            // that SendSealChecks can find it.
            _archivableSealChecks = sealchecksToTransmit ?? throw new ArgumentNullException(nameof(sealchecksToTransmit));
            PolicyConfiguration policyConfiguration =
                new PolicyConfiguration(0, 0, timeoutInMs, true);

            _onTransmissionFinished = onFinished;
            _onTransmissionError = onError;

            // A failed connection is reported through the stored error callback as HostTimeout,
            // not through a separate failure action.
            await _tcpCommunication.ConnectWithRetryAsync(remoteIpAddress,
                _ => SendSealCheckTransmissionCommandAsync(),
                onCanceled, () => InvokeTransmissionError(SendSealCheckError.HostTimeout), policyConfiguration,
                cancellationToken);
        }

        private void OnCheckConnectionSuccessful()
        {
        }

        private void InvokeTransmissionFinished()
        {
            _onTransmissionFinished?.Invoke();
        }

        private void InvokeTransmissionError(SendSealCheckError sendSealCheckError)
        {
            _onTransmissionError?.Invoke(sendSealCheckError);
        }

        private void OnAnswerReceived(byte[] buffer, IPAddress ipAddress)
        {
            string answer = ToFormattedString(buffer);

            // The transmit command's reply decides the next step: "OK" sends the files, and "NOK"
            // means the host is busy with another command.
            CheckAnswerIsOk(answer,
                SendSealChecks,
                () => InvokeTransmissionError(SendSealCheckError.RejectedBecauseOtherCommandIsProcessing));
        }

        /// <summary>
        /// Any answer other than exactly "OK" or "NOK" is ignored, and neither callback runs.
        /// </summary>
        private void CheckAnswerIsOk(string answer, Action onOk, Action onNok)
        {
            if (answer == "OK")
            {
                onOk();
            }
            else if (answer == "NOK")
            {
                onNok();
            }
        }

        private string ToFormattedString(byte[] buffer)
        {
            // Trailing CR and LF are stripped, so "OK\r\n" still matches "OK".
            return Encoding.Default.GetString(buffer).TrimEnd('\r', '\n');
        }

        private Task SendSealCheckTransmissionCommandAsync()
        {
            return _tcpCommunication.SendCommandAsync(Command.TransmitFilesToMelDoc.ToString());
        }

        private void SendSealChecks()
        {
            // The stored sequence is enumerated only now, so a lazy sequence is evaluated at
            // answer time, not at the call.
            foreach (ArchivableSealCheck sealCheck in _archivableSealChecks)
            {
                byte[] buffer = ToByteBuffer(sealCheck.Stream);
                SendSealCheck(sealCheck.FileName, buffer);
            }

            // Runs only after every file has been sent. An exception in a send skips it.
            InvokeTransmissionFinished();
        }

        private byte[] ToByteBuffer(System.IO.Stream stream)
        {
            // The buffer is sized by the stream's full length and filled with one Read call from
            // the current position.
            long fileLen = stream.Length;
            byte[] buffer = new byte[fileLen];
            stream.Read(buffer, 0, (int) fileLen);
            return buffer;
        }

        /// <summary>
        /// Each file goes out as name, a 0x1C byte, content, and another 0x1C byte. For "a.xml"
        /// with 3 bytes of data, four sends carry 5, 1, 3 and 1 bytes.
        /// </summary>
        private void SendSealCheck(string fileName, byte[] sealCheckData)
        {
            _tcpCommunication.Send(fileName);
            _tcpCommunication.Send(new byte[] {0x1C});
            _tcpCommunication.Send(sealCheckData);
            _tcpCommunication.Send(new byte[] {0x1C});
        }
    }
}
