using System.Threading;

namespace Dorrivan.Libs.App.Threading.Contracts
{
    public interface ICancellationTokenProvider
    {
        /// <summary>
        /// Cancels every token handed out so far.
        /// </summary>
        void Cancel();

        CancellationToken GetUncancelledToken();
    }
}
