// Stand-in for Microsoft.Azure.Mobile.Client (Microsoft.WindowsAzure.MobileServices.Sync): the sync context over a local store.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public class MobileServiceSyncContext
    {
        private IMobileServiceLocalStore _store;

        public bool IsInitialized => _store != null;

        internal IMobileServiceLocalStore Store =>
            _store ?? throw new InvalidOperationException("The sync context must be initialized before its tables are used.");

        public async Task InitializeAsync(IMobileServiceLocalStore store, IMobileServiceSyncHandler handler)
        {
            await store.InitializeAsync();
            _store = store;
        }

        /// <summary>The tables are only pulled and read, so no local change ever waits to be pushed.</summary>
        public Task PushAsync()
        {
            _ = Store;
            return Task.CompletedTask;
        }
    }

    /// <summary>The local store a sync context reads and fills; tables are keyed by their Id.</summary>
    public interface IMobileServiceLocalStore
    {
        Task InitializeAsync();

        Task<IEnumerable<T>> ReadAsync<T>();

        Task UpsertAsync<T>(IEnumerable<T> items);
    }

    public interface IMobileServiceSyncHandler
    {
    }

    public class MobileServiceSyncHandler : IMobileServiceSyncHandler
    {
    }
}
