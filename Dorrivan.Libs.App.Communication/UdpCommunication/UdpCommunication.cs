using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Communication.Contracts;
using Polly;

namespace Dorrivan.Libs.App.Communication.UdpCommunication
{
    public class UdpCommunication : IUdpCommunication, IDisposable
    {
        private readonly int _portBroadcast;
        private readonly int _portAnswer;
        private readonly IPAddress _broadcastAddress;
        private readonly LoggingHelper _loggingHelper;
        private IPEndPoint _ipEndPointReceive;
        private UdpClient _udpClientReceive;
        private static readonly byte[] EmptyByteArray = new byte[0];
        private bool _communicationInProgress;

        public UdpCommunication(
            int portBroadcast = 12345,
            int portAnswer = 12346,
            Action<string> writeStatusLineAction = null,
            IPAddress broadcastAddress = null)
        {
            _portBroadcast = portBroadcast;
            _portAnswer = portAnswer;
            // A setting may point the broadcast at one address, e.g. this machine's.
            _broadcastAddress = broadcastAddress ?? IPAddress.Broadcast;
            _loggingHelper = new LoggingHelper(writeStatusLineAction);

            InitializeBroadcastEndPoint();

            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                _loggingHelper.LogStatusLine("Exception.Message: " + args.Exception.Message);
                if (args.Exception.InnerException != null)
                {
                    _loggingHelper.LogStatusLine("Exception.InnerException.Message: " +
                                                 args.Exception.InnerException.Message);
                }
                args.SetObserved();
            };
        }

        private IPEndPoint BroadcastEndPoint { get; set; }

        public async Task<BroadcastAnswer> SendBroadcastAndWaitForAnswerAsync(Action<IPAddress, string> answerReceivedAction = null,
            int timeout = 1000,
            CancellationToken? cancellationToken = null)
        {
            var udpClientSend = new UdpClient();
            InitializeEndPointReceive();
            try
            {
                var nonNullCancellationToken = cancellationToken ?? CancellationToken.None;
                _loggingHelper.LogStatusLine("Sending Broadcast");
                var receiveTask = _udpClientReceive.ReceiveAsync();
                var timeoutTask = Task.Delay(TimeSpan.FromMilliseconds(timeout), nonNullCancellationToken);
                await udpClientSend.SendAsync(EmptyByteArray, 0, BroadcastEndPoint);

                var firstFinishedTask = await Task.WhenAny(receiveTask, timeoutTask);
                if (firstFinishedTask == timeoutTask && firstFinishedTask.Status == TaskStatus.RanToCompletion)
                {
                    throw new TimeoutException();
                }

                if (nonNullCancellationToken.IsCancellationRequested)
                {
                    ReleaseEndPointReceive();
                    await Task.FromCanceled<string>(nonNullCancellationToken);
                }

                var message = Encoding.ASCII.GetString(receiveTask.Result.Buffer);
                var senderAddress = receiveTask.Result.RemoteEndPoint.Address;

                answerReceivedAction?.Invoke(senderAddress, message);

                return new BroadcastAnswer { Message = message, SenderAddress = senderAddress };
            }
            catch (TimeoutException e)
            {
                ReleaseEndPointReceive();
                throw new TimeoutException($"No answer after broadcast received (Timeout: {timeout} ms)", e);
            }
            finally
            {
                udpClientSend.Close();
            }
        }

        public void SendBroadcastAndWaitForAnswer(Action<IPAddress, string> answerReceivedAction,
            int timeout = 1000,
            int retryAttempts = 10,
            int sleepDurationInMs = 1000)
        {
            if (_communicationInProgress)
            {
                _loggingHelper.LogStatusLine("Error: Broadcast already in progress");
                return;
            }

            _communicationInProgress = true;

            Policy
                .Handle<TimeoutException>()
                .WaitAndRetryAsync(retryAttempts,
                    retryAttempt => TimeSpan.FromMilliseconds(sleepDurationInMs),
                    (exception, delay, retryCount, context) => _loggingHelper.LogRetryAttempt(exception, delay, retryCount, retryAttempts))
                .ExecuteAsync(() => SendBroadcastAndWaitForAnswerAsync(answerReceivedAction, timeout))
                .ContinueWith(HandleBroadcastResult);
        }

        private void InitializeEndPointReceive()
        {
            if (_ipEndPointReceive == null && _udpClientReceive == null)
            {
                _ipEndPointReceive = new IPEndPoint(IPAddress.Any, _portAnswer);
                _udpClientReceive = new UdpClient(_ipEndPointReceive);
            }
        }

        /// <summary>
        /// A receive left pending on the socket would take the next answer, so the socket is closed and made anew
        /// by the next call.
        /// </summary>
        private void ReleaseEndPointReceive()
        {
            _udpClientReceive.Close();
            _udpClientReceive.Dispose();
            _udpClientReceive = null;
            _ipEndPointReceive = null;
        }

        private void HandleBroadcastResult(Task resultTask)
        {
            switch (resultTask.Status)
            {
                case TaskStatus.RanToCompletion:
                    break;
                case TaskStatus.Faulted:
                    NoAnswerReceived?.Invoke();
                    _loggingHelper.LogFaultedResult(resultTask);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _communicationInProgress = false;
        }

        public void Dispose()
        {
            _udpClientReceive?.Dispose();
        }

        public event Action NoAnswerReceived;

        private void InitializeBroadcastEndPoint()
        {
            BroadcastEndPoint = IsAndroidEmulator()
                ? new IPEndPoint(IPAddress.Parse("10.0.2.2"), _portBroadcast)
                : new IPEndPoint(_broadcastAddress, _portBroadcast);
        }

        private bool IsAndroidEmulator()
        {
#if DEBUG_ANDROIDEMULATOR
            return true;
#else
            return false;
#endif
        }
    }
}
