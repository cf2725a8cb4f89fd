/*
 * Forwards GET and send requests to a wrapped HttpClient. Before each request it cancels every
 * request still pending on that client. Dispose does not dispose the client: it hands the client
 * back through the pool callback, and for a wrapper built without one it does nothing.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Communication.Contracts;

namespace Dorrivan.Libs.App.Communication
{
    public class HttpClientWrapper : IHttpClientWrapper, IDisposable
    {
        internal readonly HttpClient WrappedClient;
        private readonly Action<HttpClient> _returnClientToPool;

        /// <summary>
        /// Built this way, for example by the container, the wrapper has no pool callback, so
        /// Dispose leaves the client alone.
        /// </summary>
        public HttpClientWrapper(HttpClient wrappedClient)
            : this(wrappedClient, null)
        {
        }

        internal HttpClientWrapper(HttpClient wrappedClient, Action<HttpClient> returnClientToPool)
        {
            WrappedClient = wrappedClient;
            _returnClientToPool = returnClientToPool;
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            // Cancels everything in flight on this HttpClient, including requests made through
            // other wrappers that share the same client.
            WrappedClient.CancelPendingRequests();
            return await WrappedClient.GetAsync(requestUri);
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri, CancellationToken cancellationToken)
        {
            WrappedClient.CancelPendingRequests();
            return await WrappedClient.GetAsync(requestUri, cancellationToken);
        }

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            WrappedClient.CancelPendingRequests();
            return await WrappedClient.SendAsync(request);
        }

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            WrappedClient.CancelPendingRequests();
            return await WrappedClient.SendAsync(request, cancellationToken);
        }
        
        public void Dispose()
        {
            _returnClientToPool?.Invoke(WrappedClient);
        }
    }
}
