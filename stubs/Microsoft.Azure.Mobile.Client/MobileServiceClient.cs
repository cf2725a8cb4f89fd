// Stand-in for Microsoft.Azure.Mobile.Client (Microsoft.WindowsAzure.MobileServices): the client of an Azure Mobile App and its offline sync tables.
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.WindowsAzure.MobileServices.Sync;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        /// <summary>All handlers but the last are DelegatingHandlers, chained in order before the transport.</summary>
        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            MobileAppUri = new Uri(mobileAppUri.EndsWith("/") ? mobileAppUri : mobileAppUri + "/");
            HttpMessageHandler pipeline = new HttpClientHandler();
            foreach (var handler in handlers.Reverse())
            {
                if (handler is DelegatingHandler delegating) delegating.InnerHandler = pipeline;
                pipeline = handler;
            }

            HttpClient = new HttpClient(pipeline);
        }

        public MobileServiceSyncContext SyncContext { get; } = new MobileServiceSyncContext();

        internal Uri MobileAppUri { get; }

        internal HttpClient HttpClient { get; }

        public IMobileServiceSyncTable<T> GetSyncTable<T>() => new MobileServiceSyncTable<T>(this);
    }

    /// <summary>A query over a sync table; the project pulls whole tables, so it carries no conditions.</summary>
    public interface IMobileServiceTableQuery<T>
    {
    }
}
