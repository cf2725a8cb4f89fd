/*
 * Runs one TCP exchange at a time with a remote IPv4 host on a fixed port: it connects with Polly
 * retries, can wait for and read a single answer, and then raises AnswerReceived and
 * CommunicationFinished. ConnectWithRetry builds a continuation chain and returns before the
 * outcome is known, while ConnectWithRetryAsync awaits the same steps and reports cancellation or
 * failure through callbacks. Both rely on two shared fields: _socket, which each connect attempt
 * replaces and EndCommunication nulls, and _communicationInProgress, which rejects a new connect
 * until EndCommunication clears it. The Send methods write to the current socket, so they work
 * only between a successful connect and the end of the communication, for example inside
 * onConnected.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Communication.Contracts;
using Polly;

namespace Dorrivan.Libs.App.Communication.TcpCommunication
{
    internal class TcpCommunication : IDisposable
    {
        /// <summary>
        /// Holds the socket of the latest connect attempt; it is null before the first connect and
        /// after ClearSocket.
        /// </summary>
        private Socket _socket;
        private readonly int _port;
        private readonly LoggingHelper _loggingHelper;
        /// <summary>
        /// Receives the connect timeout in SetConnectionTimeout and is disposed in Dispose.
        /// </summary>
        private readonly ConnectionTimeoutTimer _connectionTimeoutTimer = new ConnectionTimeoutTimer();

        /// <summary>
        /// Carries the received bytes and the remote address; it is raised from OnAnswerReceived,
        /// which then ends the communication.
        /// </summary>
        public event Action<byte[], IPAddress> AnswerReceived;
        /// <summary>
        /// Raised only from EndCommunication, and only when a communication was in progress, so it
        /// fires once per started communication.
        /// </summary>
        public event Action CommunicationFinished;

        /// <summary>
        /// Set at the start of both connect methods and cleared only in EndCommunication.
        /// </summary>
        private bool _communicationInProgress;

        public TcpCommunication(int port = 12345, Action<string> writeStatusLineAction = null)
        {
            _port = port;
            _loggingHelper = new LoggingHelper(writeStatusLineAction);
        }

        /// <summary>
        /// Returns true once the connect chain has been started, false if another communication is
        /// running or setup throws; the connection result arrives later through onConnected,
        /// AnswerReceived and CommunicationFinished.
        /// </summary>
        public bool ConnectWithRetry(IPAddress remoteIpAddress, Action onConnected,
            PolicyConfiguration policyConfiguration)
        {
            try
            {
                if (_communicationInProgress)
                {
                    _loggingHelper.LogStatusLine($"Error: Communication already in progress ({remoteIpAddress})");
                    return false;
                }

                _communicationInProgress = true;
                _loggingHelper.LogStatusLine($"Connecting to {remoteIpAddress}...");
                SetConnectionTimeout(policyConfiguration.TimeoutInMs);

                if (policyConfiguration.AnswerExpected)
                {
                    // Removing ReceiveAnswer before adding it keeps it from running twice if the
                    // caller's delegate already holds it, and adding it places it after the
                    // caller's handlers.
                    onConnected -= ReceiveAnswer;
                    onConnected += ReceiveAnswer;
                }

                // Retries on SocketException or an inner ObjectDisposedException, with a fixed
                // pause; RetryCount 3 and SleepDurationInMs 500 give up to 4 attempts and 1.5 s of
                // pauses. A TimeoutException from Connect is not in this list, so it ends the
                // attempts at once.
                Policy.Handle<SocketException>()
                    .OrInner<ObjectDisposedException>()
                    .WaitAndRetryAsync(policyConfiguration.RetryCount,
                        retryAttempt => TimeSpan.FromMilliseconds(policyConfiguration.SleepDurationInMs),
                        (exception, delay, retryAttempt, context) =>
                        {
                            _loggingHelper.LogRetryAttempt(exception, delay, retryAttempt,
                                policyConfiguration.RetryCount);
                        })
                    .ExecuteAsync(() => Connect(remoteIpAddress, policyConfiguration.TimeoutInMs))
                    .ContinueWith(resultTask =>
                    {
                        try
                        {
                            // A canceled connect task runs the empty action, so only success and
                            // fault lead anywhere here.
                            HandleConnectionResult(
                                resultTask,
                                onConnected,
                                OnFaulted,
                                () => { });
                            // Ends the communication right after a successful connect when no
                            // answer is awaited; otherwise the receive path ReceiveAnswer starts
                            // is left to end it.
                            CheckCommunicationEnd(
                                resultTask,
                                policyConfiguration,
                                EndCommunication);
                        }
                        catch (Exception e)
                        {
                            _loggingHelper.LogStatusLine(e.ToString());
                            EndCommunication();
                        }
                    });

                return true;
            }
            catch (Exception e)
            {
                _loggingHelper.LogStatusLine(e.ToString());
                EndCommunication();
                return false;
            }
        }

        /// <summary>
        /// Returns false only when a communication is already running; cancellation and errors
        /// still return true and are reported through onCanceled and onError.
        /// </summary>
        public async Task<bool> ConnectWithRetryAsync(IPAddress remoteIpAddress,
            Func<CancellationToken, Task> onConnected, Action onCanceled, Action onError,
            PolicyConfiguration policyConfiguration, CancellationToken? cancellationToken = null)
        {
            if (_communicationInProgress)
            {
                _loggingHelper.LogStatusLine($"Error: Communication already in progress ({remoteIpAddress})");
                return false;
            }

            try
            {
                // ReSharper disable once PossibleInvalidOperationException
                CancellationToken nonNullCancellationToken = cancellationToken ?? CancellationToken.None;

                _communicationInProgress = true;
                _loggingHelper.LogStatusLine($"Connecting to {remoteIpAddress}...");
                // The same timeout value is passed to Connect, which enforces it on each attempt
                // with its own delay.
                SetConnectionTimeout(policyConfiguration.TimeoutInMs);

                if (policyConfiguration.AnswerExpected)
                {
                    onConnected -= ReceiveAnswerAsync;
                    onConnected += ReceiveAnswerAsync;
                }

                await Policy.Handle<SocketException>()
                    .OrInner<ObjectDisposedException>()
                    .WaitAndRetryAsync(policyConfiguration.RetryCount,
                        retryAttempt => TimeSpan.FromMilliseconds(policyConfiguration.SleepDurationInMs),
                        (exception, delay, retryAttempt, context) =>
                        {
                            _loggingHelper.LogRetryAttempt(exception, delay, retryAttempt,
                                policyConfiguration.RetryCount);
                        })
                    .ExecuteAsync(
                        async closureCancellationToken => await Connect(remoteIpAddress,
                            policyConfiguration.TimeoutInMs,
                            closureCancellationToken), nonNullCancellationToken);

                // When an answer is awaited, ReceiveAnswerAsync runs last in this delegate and
                // ends the communication itself.
                await onConnected.Invoke(nonNullCancellationToken);

                if (!policyConfiguration.AnswerExpected)
                {
                    EndCommunication();
                }
            }
            catch (OperationCanceledException)
            {
                EndCommunication();
                onCanceled.Invoke();
            }
            catch (Exception e)
            {
                _loggingHelper.LogStatusLine(e.ToString());
                EndCommunication();
                onError.Invoke();
            }

            return true;
        }

        public void SendCommand(string command)
        {
            byte[] formattedCommand = FormatCommand(command);
            SendData(_socket, formattedCommand);
        }

        public Task SendCommandAsync(string command)
        {
            byte[] formattedCommand = FormatCommand(command);
            return SendDataAsync(_socket, formattedCommand);
        }

        public void Send(byte[] buffer) => SendData(_socket, buffer);

        public void Send(string data)
        {
            byte[] formattedData = FormatData(data);
            SendData(_socket, formattedData);
        }

        public void Dispose()
        {
            _socket?.Dispose();
            _connectionTimeoutTimer.Dispose();
        }

        private async Task Connect(IPAddress remoteIpAddress, int timeoutInMilliseconds,
            CancellationToken? cancellationToken = null)
        {
            // Every attempt opens a new socket on the configured port, overwriting _socket from
            // the previous attempt.
            IPEndPoint remoteEndPoint = new IPEndPoint(remoteIpAddress, _port);

            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            Task connectTask = _socket.ConnectAsync(remoteEndPoint);
            Task timeoutTask = Task.Delay(timeoutInMilliseconds, cancellationToken ?? CancellationToken.None);

            // Races the connect against the delay; whichever task finishes first decides the
            // outcome.
            Task finishedTask = await Task.WhenAny(connectTask, timeoutTask);
            // The delay counts as a timeout only if it ran to completion; a delay ended by
            // cancellation falls through to the cancellation check below.
            if (finishedTask == timeoutTask && timeoutTask.Status == TaskStatus.RanToCompletion)
            {
                ClearSocket();
                throw new TimeoutException();
            }

            if (cancellationToken?.IsCancellationRequested ?? false)
            {
                // Awaiting a canceled task throws TaskCanceledException, which stops the retries.
                await Task.FromCanceled(cancellationToken.Value);
            }

            // Rethrows a failed connect, typically a SocketException, so the retry policy can try
            // again.
            await finishedTask.ConfigureAwait(false);
        }

        private void HandleConnectionResult(Task resultTask, Action onSuccess, Action<Task> onFaulted,
            Action onCanceled)
        {
            // Runs after the connect chain has completed, so the status is one of the three
            // handled cases.
            switch (resultTask.Status)
            {
                case TaskStatus.RanToCompletion:
                    onSuccess.Invoke();
                    break;
                case TaskStatus.Faulted:
                    onFaulted.Invoke(resultTask);
                    break;
                case TaskStatus.Canceled:
                    onCanceled.Invoke();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnFaulted(Task resultTask)
        {
            _loggingHelper.LogFaultedResult(resultTask);
            EndCommunication();
        }

        private void ReceiveAnswer()
        {
            // Polls the socket for buffered data: 30 retries 100 ms apart give 31 checks over
            // about 3 s. If data never arrives, the last TimeoutException faults the task and
            // HandleAsyncCommunicationFault ends the communication.
            Policy.Handle<TimeoutException>()
                .WaitAndRetryAsync(30,
                    retryAttempt => TimeSpan.FromMilliseconds(100),
                    (exception, delay, retryAttempt, context) =>
                    {
                        _loggingHelper.LogRetryAttempt(exception, delay, retryAttempt, 30);
                    })
                .ExecuteAsync(() => CheckAvailableBytesAsync(CancellationToken.None))
                .ContinueWith(resultTask => HandleCheckAvailableBytesResult(
                    resultTask,
                    availableBytes =>
                    {
                        // Reads exactly the number of bytes counted by the poll, then passes the
                        // filled buffer on to OnAnswerReceived.
                        ReceiveNBytes(availableBytes, (_, socketAsyncEventArgs) =>
                        {
                            HasValidBuffer(
                                socketAsyncEventArgs,
                                OnAnswerReceived,
                                HandleInvalidBuffer);
                        });
                    },
                    EndCommunication,
                    HandleAsyncCommunicationFault));
        }

        /// <summary>
        /// Uses the same 31-check polling as ReceiveAnswer; if it runs out, the TimeoutException
        /// reaches the general handler in ConnectWithRetryAsync, which logs it, ends the
        /// communication and calls onError.
        /// </summary>
        private async Task ReceiveAnswerAsync(CancellationToken cancellationToken)
        {
            int availableBytes = await Policy.Handle<TimeoutException>()
                .WaitAndRetryAsync(30,
                    retryAttempt => TimeSpan.FromMilliseconds(100),
                    (exception, delay, retryAttempt, context) =>
                    {
                        _loggingHelper.LogRetryAttempt(exception, delay, retryAttempt, 30);
                    })
                .ExecuteAsync(CheckAvailableBytesAsync, cancellationToken);

            await ReceiveNBytesAsync(availableBytes, data =>
            {
                // The answer is raised only when the remote end point is an IPEndPoint, since the
                // event needs its address.
                if (_socket.RemoteEndPoint is IPEndPoint remoteIpEndPoint)
                    OnAnswerReceived(data, remoteIpEndPoint.Address);
            }, EndCommunication);
        }

        private void HandleInvalidBuffer()
        {
            _loggingHelper.LogStatusLine("Error: Invalid buffer");
            EndCommunication();
        }

        private void OnAnswerReceived(byte[] bytes, IPAddress senderAddress)
        {
            // Exceptions from AnswerReceived handlers are only logged, and the finally block ends
            // the communication whether or not a handler throws.
            try
            {
                AnswerReceived?.Invoke(bytes, senderAddress);
            }
            catch (Exception e)
            {
                _loggingHelper.LogStatusLine(e.ToString());
            }
            finally
            {
                EndCommunication();
            }
        }

        private Task<int> CheckAvailableBytesAsync(CancellationToken cancellationToken)
        {
            // Each check reads Available, the count of bytes already buffered on the socket; a
            // count of zero is turned into a TimeoutException so the caller's retry policy waits
            // and checks again.
            return Task.Run(() =>
            {
                int availablebytes = _socket.Available;

                if (availablebytes == 0)
                {
                    throw new TimeoutException();
                }

                return availablebytes;
            }, cancellationToken);
        }

        private void HandleCheckAvailableBytesResult(Task<int> resultTask, Action<int> onDataIsAvailable,
            Action onNoDataIsAvailable, Action<Task> onAsyncCommunicationFault)
        {
            try
            {
                // A faulted task, including one whose polling retries ran out, goes to the fault
                // handler before Result is read, because Result would rethrow.
                if (resultTask.Exception != null)
                {
                    onAsyncCommunicationFault(resultTask);
                    return;
                }

                int availableBytes = resultTask.Result;
                if (availableBytes > 0)
                {
                    onDataIsAvailable(availableBytes);
                }
                else
                {
                    onNoDataIsAvailable();
                }
            }
            catch (Exception e)
            {
                _loggingHelper.LogStatusLine(e.Message);
                EndCommunication();
            }
        }

        private void ReceiveNBytes(int availableBytes, EventHandler<SocketAsyncEventArgs> onCompleted)
        {
            SocketAsyncEventArgs socketAsyncEventArgs = new SocketAsyncEventArgs();
            // The buffer is exactly as large as the count the poll found.
            socketAsyncEventArgs.SetBuffer(new byte[availableBytes], 0, availableBytes);
            // The remote end point is stored before the receive so that HasValidBuffer can report
            // the sender's address.
            socketAsyncEventArgs.UserToken = _socket.RemoteEndPoint;
            socketAsyncEventArgs.Completed += onCompleted;
            // A receive that completes at once, as it does with the bytes already there, returns
            // false and raises no Completed event.
            if (!_socket.ReceiveAsync(socketAsyncEventArgs))
            {
                onCompleted(_socket, socketAsyncEventArgs);
            }
        }

        private async Task ReceiveNBytesAsync(int availableBytes, Action<byte[]> onReceivedData,
            Action onReceivedNoData)
        {
            // Sized to the polled byte count; the whole array is handed on once the receive
            // returns more than zero.
            ArraySegment<byte> buffer = new ArraySegment<byte>(new byte[availableBytes]);

            // ReceiveAsync returns the number of bytes read; zero ends the communication without
            // raising AnswerReceived.
            if (await _socket.ReceiveAsync(buffer, SocketFlags.None) > 0)
            {
                onReceivedData(buffer.Array);
            }
            else
            {
                onReceivedNoData();
            }
        }

        private void HandleAsyncCommunicationFault(Task resultTask)
        {
            _loggingHelper.LogFaultedResult(resultTask);
            EndCommunication();
        }

        private void HasValidBuffer(SocketAsyncEventArgs asyncEventArgs,
            Action<byte[], IPAddress> onHasValidBuffer, Action onHasInvalidBuffer)
        {
            // Checks only the buffer array held by the arguments; the sender address is null when
            // the stored token is not an IPEndPoint.
            if (asyncEventArgs.Buffer != null && asyncEventArgs.Buffer.Length > 0)
            {
                IPEndPoint endPoint = asyncEventArgs.UserToken as IPEndPoint;
                onHasValidBuffer(asyncEventArgs.Buffer, endPoint?.Address);
            }
            else
            {
                onHasInvalidBuffer();
            }
        }

        private void CheckCommunicationEnd(Task task, PolicyConfiguration policyConfiguration,
            Action onCanEndCommunication)
        {
            if (CanEndCommunication(task, policyConfiguration))
            {
                onCanEndCommunication();
            }
        }

        /// <summary>
        /// Only a successful connect with no answer expected ends the communication here; a fault
        /// is ended by OnFaulted instead.
        /// </summary>
        private bool CanEndCommunication(Task task, PolicyConfiguration policyConfiguration)
        {
            return task.Status == TaskStatus.RanToCompletion &&
                   !policyConfiguration.AnswerExpected;
        }

        private void EndCommunication()
        {
            // The flag makes repeated calls harmless, which matters because the answer, fault and
            // exception paths can each reach this method.
            if (_communicationInProgress)
            {
                ClearSocket();
                _communicationInProgress = false;
                CommunicationFinished?.Invoke();
            }
        }

        private void ClearSocket()
        {
            // Nulling the field after closing it lets Dispose and later ClearSocket calls skip the
            // socket through the null-conditional checks.
            _socket?.Close();
            _socket?.Dispose();
            _socket = null;
        }

        /// <summary>
        /// Adds CR LF and encodes with the platform default encoding; for ASCII text, "STATUS"
        /// becomes the 8 bytes of "STATUS\r\n".
        /// </summary>
        private byte[] FormatCommand(string command) => Encoding.Default.GetBytes(command + "\r\n");

        /// <summary>
        /// Encodes the text as it stands, with no line terminator.
        /// </summary>
        private byte[] FormatData(string data) => Encoding.Default.GetBytes(data);

        /// <summary>
        /// Uses the blocking Socket.Send, so the call returns only after the socket accepts the
        /// data.
        /// </summary>
        private void SendData(Socket socket, byte[] data) => socket.Send(data);

        private Task SendDataAsync(Socket socket, byte[] data) =>
            socket.SendAsync(new ArraySegment<byte>(data), SocketFlags.None);

        private void SetConnectionTimeout(int timeoutInMs)
        {
            // Only stores the value on the timer; connect attempts enforce their timeout through
            // the delay in Connect.
            _connectionTimeoutTimer.Timeout = timeoutInMs;
        }
    }
}
