using System;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Extensions
{
    /// <summary>
    /// Contains extension methods for System.Threading.Tasks.Task.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Handles a task to complete, get canceled or produce an exception.
        /// </summary>
        /// <typeparam name="T">The type of the task result.</typeparam>
        /// <param name="task">The task to work with.</param>
        /// <param name="onSuccess">Callback to call when the task completed successfully.</param>
        /// <param name="onCanceled">Callback to call when the task was canceled.</param>
        /// <param name="onException">Callback to call when the task threw an exception.</param>
        public static async Task HandleTask<T>(this Task<T> task, Action<T> onSuccess, Action onCanceled, Action<Exception> onException)
        {
            // Awaiting rethrows the task's first exception rather than an AggregateException.
            try
            {
                T result = await task;
                // An exception thrown by onSuccess is caught below and passed to onException; a
                // cancellation exception from it goes to onCanceled.
                onSuccess(result);
            }
            catch (OperationCanceledException)
            {
                // Callbacks may be null except onSuccess, which is invoked without a check.
                onCanceled?.Invoke();
            }
            catch (Exception ex)
            {
                // With onException null, every failure is swallowed and the returned task still
                // completes successfully.
                onException?.Invoke(ex);
            }
        }

        /// <summary>
        /// Handles a task to complete, get canceled or produce an exception.
        /// </summary>
        /// <param name="task">The task to work with.</param>
        /// <param name="onSuccess">Callback to call when the task completed successfully.</param>
        /// <param name="onCanceled">Callback to call when the task was canceled.</param>
        /// <param name="onException">Callback to call when the task threw an exception.</param>
        public static async Task HandleTask(this Task task, Action onSuccess, Action onCanceled, Action<Exception> onException)
        {
            try
            {
                await task;
                onSuccess();
            }
            catch (OperationCanceledException)
            {
                onCanceled?.Invoke();
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
            }
        }

        /// <summary>
        /// Handles a task to complete, get canceled or produce an exception.
        /// </summary>
        /// <param name="task">The task to work with.</param>
        /// <param name="onSuccess">Callback to call when the task completed successfully.</param>
        /// <param name="onCanceled">Callback to call when the task was canceled.</param>
        /// <param name="onException">Callback to call when the task threw an exception.</param>
        public static async Task HandleTask(this Task task, Func<Task> onSuccess, Action onCanceled, Action<Exception> onException)
        {
            try
            {
                await task;
                // Awaiting onSuccess makes failures of the follow-up work reach the same cancel
                // and exception handlers.
                await onSuccess();
            }
            catch (OperationCanceledException)
            {
                onCanceled?.Invoke();
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
            }
        }
    }
}
