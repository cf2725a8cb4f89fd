/*
 * Hands out backup clients for local or remote storage by delegating to two concrete factories.
 * Only the local path needs a base directory, which it fetches from the directory provider on each
 * call.
 */
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.Libs.App.Backup {
    internal class BackupClientFactory : IBackupClientFactory {
        private readonly LocalBackupClientFactory _localBackupClientFactory;
        private readonly RemoteBackupClientFactory _remoteBackupClientFactory;
        private readonly IBackupDirectoryProvider _backupDirectoryProvider;

        public BackupClientFactory(LocalBackupClientFactory localBackupClientFactory,
            RemoteBackupClientFactory remoteBackupClientFactory, IBackupDirectoryProvider backupDirectoryProvider) {
            _localBackupClientFactory = localBackupClientFactory;
            _remoteBackupClientFactory = remoteBackupClientFactory;
            _backupDirectoryProvider = backupDirectoryProvider;
        }

        public IBackupClient CreateLocalBackupClient() {
            // Because the directory provider is queried every time, a changed base directory
            // applies to the next client created.
            return _localBackupClientFactory.CreateBackupClient(_backupDirectoryProvider.GetBackupBaseDirectory());
        }

        public IBackupClient CreateRemoteBackupClient() {
            // Takes no arguments; the remote factory returns the client it was constructed with.
            return _remoteBackupClientFactory.CreateBackupClient();
        }
    }
}
