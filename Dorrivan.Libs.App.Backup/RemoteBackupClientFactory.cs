/*
 * Returns the IBackupClient injected into it, the same instance on every call, so remote callers
 * share one client.
 */
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.Libs.App.Backup {
    internal class RemoteBackupClientFactory {
        private readonly IBackupClient _backupClient;

        public RemoteBackupClientFactory(IBackupClient backupClient) {
            _backupClient = backupClient;
        }

        public IBackupClient CreateBackupClient() {
            return _backupClient;
        }
    }
}
