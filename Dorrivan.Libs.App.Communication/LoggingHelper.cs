/*
 * Turns task failures and retry notices into status lines written through one action; with a null
 * action every call does nothing.
 */
using System;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Communication
{
    public class LoggingHelper
    {
        private readonly Action<string> _logStatusLineAction;

        public LoggingHelper(Action<string> logStatusLineAction)
        {
            _logStatusLineAction = logStatusLineAction;
        }

        public void LogFaultedResult(Task resultTask)
        {
            LogStatusLine("Process failed!");

            // Task.Exception is an AggregateException and is null unless the task faulted, so for
            // a non-faulted task only "Process failed!" is written.
            var exception = resultTask.Exception;
            if (exception != null)
            {
                LogStatusLine(exception.Message);
                LogInnerExceptions(exception);
            }
        }

        public void LogInnerExceptions(AggregateException aggregateException)
        {
            if (aggregateException.InnerExceptions.Count > 0)
            {
                foreach (var e in aggregateException.InnerExceptions)
                {
                    LogStatusLine(e.Message);
                }
            }
        }

        public void LogStatusLine(string message)
        {
            _logStatusLineAction?.Invoke(message);
        }

        public void LogRetryAttempt(Exception exception, TimeSpan delay, int retryAttempt, int retryCount)
        {
            LogStatusLine(exception.Message);
            // Example: the second of ten retries with a 1000 ms wait writes "Retry 2 of 10 after
            // 1000 ms delay".
            LogStatusLine($"Retry {retryAttempt} of {retryCount} after {delay.TotalMilliseconds} ms delay");
        }
    }
}
