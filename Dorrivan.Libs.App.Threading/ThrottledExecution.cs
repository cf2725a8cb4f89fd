/*
 * Debounces actions: each Throttle call cancels the pending delay and schedules its action after
 * the timeout, so an action runs unless another call cancels its delay first. The lock keeps the
 * cancel, the source swap and the new scheduling together.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Threading.Contracts;

namespace Dorrivan.Libs.App.Threading
{
    public class ThrottledExecution : IThrottledExecution
    {
        private readonly TimeSpan _timeout;
        private readonly object _cancellationTokenSourceLock = new object();
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public ThrottledExecution(TimeSpan timeout)
        {
            _timeout = timeout;
        }

        public void Throttle(Action actionToExecute)
        {
            lock (_cancellationTokenSourceLock)
            {
                CancelRunningTasks();
                // Must follow CancelRunningTasks so the new delay reads the freshly created
                // source.
                ExecuteAfterTimeout(actionToExecute);
            }
        }

        private void ExecuteAfterTimeout(Action actionToExecute)
        {
            // NotOnCanceled skips the action when the delay was cancelled; e.g. with a 300 ms
            // timeout, calls at 0 and 100 ms run only the second action, at 400 ms.
            Task.Delay(_timeout, _cancellationTokenSource.Token)
                .ContinueWith(task => { actionToExecute.Invoke(); }, TaskContinuationOptions.NotOnCanceled);
        }

        private void CancelRunningTasks()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
        }
    }
}
