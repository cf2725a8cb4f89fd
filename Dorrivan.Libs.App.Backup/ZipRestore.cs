/*
 * Restores a backup in three steps. It loads the archive through the backup file loader, opens it
 * as a zip, and passes every entry, in archive order, to the file restorer. Listing also goes to
 * the loader, so the injected loader decides whether local or remote storage is used.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Compression.Contracts;

namespace Dorrivan.Libs.App.Backup {
    internal class ZipRestore : IRestore, IFilesLister {
        private readonly IBackupFileLoader _backupFileLoader;
        private readonly IFileRestorer _fileRestorer;
        private readonly IZipArchiveFactory _zipArchiveFactory;

        public ZipRestore(IZipArchiveFactory zipArchiveFactory, IBackupFileLoader backupFileLoader,
            IFileRestorer fileRestorer) {
            _backupFileLoader = backupFileLoader;
            _fileRestorer = fileRestorer;
            _zipArchiveFactory = zipArchiveFactory;
        }

        public async Task RestoreFileAsync(FileInfo fileToRestore, CancellationToken? cancellationToken = null) {
            var stream = await LoadFile(fileToRestore, cancellationToken);
            // The loaded stream becomes the archive's source and is not disposed here.
            var archive = _zipArchiveFactory.CreateZipArchive(stream);
            var allFiles = archive.GetAllFiles();
            await RestoreFiles(allFiles);
        }

        public async Task<IEnumerable<FileInfo>> ListAvailableBackupFiles(CancellationToken? cancellationToken = null) {
            return await _backupFileLoader.ListFilesAsync(cancellationToken ?? new CancellationToken());
        }

        private async Task RestoreFiles(IEnumerable<IZipArchiveFile> allFiles) {
            foreach (var file in allFiles) {
                // Entries are restored one at a time. If one fails, later entries are not written
                // and earlier ones stay on disk.
                await _fileRestorer.RestoreFileAsync(file.FileName, file.Stream);
            }
        }

        private async Task<System.IO.Stream> LoadFile(FileInfo fileToRestore, CancellationToken? cancellationToken) {
            // A null token becomes a default token, which never signals cancellation.
            return await _backupFileLoader.ReadFileAsync(fileToRestore, cancellationToken ?? new CancellationToken());
        }
    }
}
