/*
 * Stores and reads OAuth accounts in a Xamarin.Auth AccountStore under one fixed service id.
 * Storing deletes every account already saved under that id before saving the new one, so after a
 * store only that account remains for the id.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Auth;

namespace Dorrivan.Libs.App.Backup.GoogleDrive {
    internal class GoogleAccountStore {
        private readonly AccountStore _accountStore;

        /// <summary>
        /// Every lookup, save and delete uses this service id.
        /// </summary>
        private readonly string _serviceId = "GoogleOAuth2";

        public GoogleAccountStore(AccountStore accountStore) {
            _accountStore = accountStore;
        }

        public async Task<bool> GetHasStoredAccountAsync() {
            var accounts = await _accountStore.FindAccountsForServiceAsync(_serviceId);
            return accounts.Any();
        }

        public async Task StoreAsync(Account account) {
            if (await GetHasStoredAccountAsync()) {
                await ReplaceAccountAsync(account);
            } else {
                await StoreNewAccountAsync(account);
            }
        }

        public async Task<Account> GetAccountAsync() {
            var accounts = await _accountStore.FindAccountsForServiceAsync(_serviceId);
            // Gives null when nothing is stored, and the first entry if several exist.
            return accounts.FirstOrDefault();
        }

        public void Clear() {
            // Blocks the caller until deletion finishes; any failure arrives wrapped in an
            // AggregateException.
            DeleteAllAccounts().Wait();
        }

        private async Task ReplaceAccountAsync(Account account) {
            await DeleteAllAccounts();
            await StoreNewAccountAsync(account);
        }

        private async Task DeleteAllAccounts() {
            var existingAccounts = await _accountStore.FindAccountsForServiceAsync(_serviceId);
            foreach (var existingAccount in existingAccounts) {
                await _accountStore.DeleteAsync(existingAccount, _serviceId);
            }
        }

        private async Task StoreNewAccountAsync(Account account) {
            await _accountStore.SaveAsync(account, _serviceId);
        }
    }
}
