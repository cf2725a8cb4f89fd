/*
 * Builds a self-contained backup client for on-device storage. It makes sure a "Backups" subfolder
 * exists under the given base directory. It then wires a ZipBackup that saves there and a
 * ZipRestore that loads from there into a new BackupClient. The zip factory, content provider,
 * file access and restorer it was constructed with are shared by every client it builds.
 */
using System.IO;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Backup.GoogleDrive;
using Dorrivan.Libs.App.Backup.LocalBackup;
using Dorrivan.Libs.App.Compression.Contracts;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.Libs.App.Backup {
    internal class LocalBackupClientFactory {
        private readonly IBackupableContentProvider _backupableContentProvider;
        private readonly IFileRestorer _fileRestorer;
        private readonly IFileAccess _fileAccess;
        private readonly ITimestampProvider _timestampProvider;
        private readonly IZipArchiveFactory _zipArchiveFactory;

        public LocalBackupClientFactory(IZipArchiveFactory zipArchiveFactory,
            ITimestampProvider timestampProvider, IFileAccess fileAccess,
            IBackupableContentProvider backupableContentProvider, IFileRestorer fileRestorer) {
            _zipArchiveFactory = zipArchiveFactory;
            _timestampProvider = timestampProvider;
            _fileAccess = fileAccess;
            _backupableContentProvider = backupableContentProvider;
            _fileRestorer = fileRestorer;
        }

        public IBackupClient CreateBackupClient(string baseDirectoryPath) {
            // For a base directory B, backups live in B/Backups, and this same folder serves both
            // saving and listing.
            var backupDirectoryPath = GetBackupDirectoryPath(baseDirectoryPath);
            EnsurePathExists(backupDirectoryPath);
            // Each call builds a new client, backup and restore, so no zip archive state carries
            // over from earlier clients. The device name is the literal "Device".
            return new BackupClient(
                new ZipBackup(_zipArchiveFactory,
                    new LocalBackupFileSaver(backupDirectoryPath),
                    _timestampProvider, "Device"),
                _backupableContentProvider, _fileAccess, new ZipRestore(_zipArchiveFactory,
                    new LocalBackupFileLoader(backupDirectoryPath), _fileRestorer));
        }

        private string GetBackupDirectoryPath(string baseDirectoryPath) {
            return Path.Combine(baseDirectoryPath, "Backups");
        }

        private void EnsurePathExists(string backupDirectoryPath) {
            // CreateDirectory also creates any missing parent folders, so a base directory that
            // does not exist yet works too.
            if (!Directory.Exists(backupDirectoryPath)) {
                Directory.CreateDirectory(backupDirectoryPath);
            }
        }
    }
}
