/*
 * Shares one cancellation source between callers: Cancel trips it, and GetUncancelledToken
 * replaces a tripped source, so tokens handed out earlier stay cancelled while later callers get a
 * live one.
 */
using System.Threading;
using Dorrivan.Libs.App.Threading.Contracts;

namespace Dorrivan.Libs.App.Threading
{
    public class CancellationTokenProvider : ICancellationTokenProvider
    {
        private readonly object _lockObject = new object();
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public void Cancel()
        {
            lock (_lockObject)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        public CancellationToken GetUncancelledToken()
        {
            lock (_lockObject)
            {
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    // Replacing the source rather than resetting it keeps every previously issued
                    // token in the cancelled state.
                    _cancellationTokenSource = new CancellationTokenSource();
                }
                return _cancellationTokenSource.Token;
            }
        }
    }
}
