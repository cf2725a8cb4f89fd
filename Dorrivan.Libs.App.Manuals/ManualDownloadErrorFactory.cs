/*
 * Maps an exception from a manual download to an error code: thread aborts count as cancellation,
 * and every other exception counts as a failed download.
 */
using System;
using System.Threading;
using Dorrivan.Libs.App.Manuals.Contracts;

namespace Dorrivan.Libs.App.Manuals
{
    internal class ManualDownloadErrorFactory : IManualDownloadErrorFactory
    {
        public ManualDownloadError CreateForException(Exception exception)
        {
            if (exception is ThreadAbortException)
            {
                return ManualDownloadError.OperationCanceled;
            }

            return ManualDownloadError.DownloadFailed;
        }
    }
}
