/*
 * Reuses HttpClients across wrappers. GetInstance takes an idle client from the queue, or creates
 * one on the native handler when the queue is empty. The wrapper's Dispose enqueues that client
 * again. A lock guards the queue, so the queue grows to the largest number of wrappers that were
 * out at once.
 */
using System.Collections.Generic;
using System.Net.Http;
using Dorrivan.Libs.App.Communication.Contracts;
using ModernHttpClient;

namespace Dorrivan.Libs.App.Communication
{
    public class HttpClientWrapperPool : IHttpClientWrapperPool
    {
        private readonly Queue<HttpClient> _availableClients = new Queue<HttpClient>();
        private readonly object _lock = new object();

        public IHttpClientWrapper GetInstance()
        {
            return new HttpClientWrapper(GetClient(), ReturnClient);
        }

        private HttpClient GetClient()
        {
            lock (_lock)
            {
                return _availableClients.Count > 0 ? _availableClients.Dequeue() : new HttpClient(new NativeMessageHandler());
            }
        }

        private void ReturnClient(HttpClient client)
        {
            lock (_lock)
            {
                _availableClients.Enqueue(client);
            }
        }
    }
}
