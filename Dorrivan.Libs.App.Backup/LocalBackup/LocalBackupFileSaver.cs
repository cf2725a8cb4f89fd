/*
 * Saves a backup stream as a file inside one fixed directory, named by the FileInfo. The
 * cancellation token and the progress callback are accepted but not used.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;

using FileInfo = Dorrivan.Libs.App.Backup.Contracts.FileInfo;

namespace Dorrivan.Libs.App.Backup.LocalBackup {
    public class LocalBackupFileSaver : IBackupFileSaver {
        private readonly string _directory;

        public LocalBackupFileSaver(string directory) {
            _directory = directory;
        }

        public async Task SaveFileAsync(Stream stream, FileInfo fileInfo, CancellationToken cancellationToken,
            BackupProgressCallback backupProgressCallback = null) {
            var filePath = GetFullFilePath(fileInfo);
            await SaveDataAsync(filePath, stream);
        }

        private string GetFullFilePath(FileInfo fileInfo) {
            // Only the Name picks the target, so two saves with the same name write to the same
            // file.
            return Path.Combine(_directory, fileInfo.Name);
        }

        private async Task SaveDataAsync(string filePath, Stream stream) {
            // The copy runs from the source's current position to its end. The source stream is
            // not disposed here; only the file stream is.
            using (var fileStream = File.OpenWrite(filePath)) {
                await stream.CopyToAsync(fileStream);
            }
        }
    }
}
