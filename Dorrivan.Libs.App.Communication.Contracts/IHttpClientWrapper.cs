using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    /// <summary>
    /// The HTTP calls the app makes, over a client it does not own.
    /// </summary>
    public interface IHttpClientWrapper
    {
        Task<HttpResponseMessage> GetAsync(string requestUri);

        Task<HttpResponseMessage> GetAsync(string requestUri, CancellationToken cancellationToken);

        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
    }
}
