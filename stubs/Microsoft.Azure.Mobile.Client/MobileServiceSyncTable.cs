// Stand-in for Microsoft.Azure.Mobile.Client (Microsoft.WindowsAzure.MobileServices.Sync): a table read from the local store and pulled page by page from the server.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncTable<T>
    {
        Task<IEnumerable<T>> ToEnumerableAsync();

        IMobileServiceTableQuery<T> CreateQuery();

        Task PullAsync(string queryId, IMobileServiceTableQuery<T> query);
    }

    internal class MobileServiceSyncTable<T> : IMobileServiceSyncTable<T>, IMobileServiceTableQuery<T>
    {
        private const int PageSize = 50;
        private readonly MobileServiceClient _client;

        public MobileServiceSyncTable(MobileServiceClient client)
        {
            _client = client;
        }

        public Task<IEnumerable<T>> ToEnumerableAsync() => _client.SyncContext.Store.ReadAsync<T>();

        public IMobileServiceTableQuery<T> CreateQuery() => this;

        /// <summary>
        /// GET {uri}tables/{Name} with $skip/$top, page after page until an empty one, each row written
        /// into the local store by its id.
        /// </summary>
        public async Task PullAsync(string queryId, IMobileServiceTableQuery<T> query)
        {
            var store = _client.SyncContext.Store;
            for (var skip = 0; ; skip += PageSize)
            {
                var uri = new Uri(_client.MobileAppUri, $"tables/{typeof(T).Name}?$skip={skip}&$top={PageSize}");
                using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                {
                    request.Headers.Add("ZUMO-API-VERSION", "2.0.0");
                    using (var response = await _client.HttpClient.SendAsync(request))
                    {
                        response.EnsureSuccessStatusCode();
                        var page = JsonConvert.DeserializeObject<List<T>>(await response.Content.ReadAsStringAsync());
                        if (page == null || page.Count == 0) return;
                        await store.UpsertAsync(page);
                    }
                }
            }
        }
    }
}
