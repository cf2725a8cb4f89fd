/*
 * Wraps a mobile-service sync table for T. GetData reads rows from the local offline store, and
 * Sync pulls server changes into that store and then pushes pending local changes. Both public
 * methods first make sure the client's shared sync context is set up with the injected local
 * store, so either one can be called first.
 */
using Dorrivan.Libs.App.Azure.Contracts;
using Dorrivan.Libs.App.Core;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Azure
{
    public class AzureDataService<T> : IAzureDataService<T>
    {
        private readonly MobileServiceClient _serviceClient;
        private readonly IMobileServiceLocalStore _localStore;
        private readonly IMobileServiceSyncTable<T> _syncTable;

        public AzureDataService(MobileServiceClient serviceClient, IMobileServiceLocalStore localStore)
        {
            _serviceClient = serviceClient;
            _localStore = localStore;
            // The table is fetched here, before the sync context is initialized, but it is only
            // queried after Initialize has run in each public method.
            _syncTable = _serviceClient.GetSyncTable<T>();
        }

        public async Task<System.Collections.Generic.IEnumerable<T>> GetData()
        {
            await this.Initialize();

            // Reads from the local store only, so the rows reflect the last successful Sync.
            return await this._syncTable.ToEnumerableAsync();
        }

        public async Task Sync()
        {
            await this.Initialize();

            // Each entity type pulls under its own query id, so every table keeps its own
            // incremental-sync key.
            await _syncTable.PullAsync(typeof(T).Name, _syncTable.CreateQuery());

            // The push runs on the whole sync context, so it sends pending changes for every table
            // sharing this client, not just T.
            await _serviceClient.SyncContext.PushAsync();
        }

        private async Task Initialize()
        {
            try
            {
                // The client is shared, so this check stops a second data service from
                // initializing the context again.
                if (!_serviceClient.SyncContext.IsInitialized)
                {
                    await _serviceClient.SyncContext.InitializeAsync(_localStore, new MobileServiceSyncHandler());
                }
            }
            catch
            {
            }
        }
    }
}
