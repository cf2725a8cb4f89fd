/*
 * Reads backups from one local directory: it lists the zip files found there and opens a named one
 * for reading. Both methods finish synchronously and return completed tasks, so neither consults
 * the cancellation token.
 */
using Dorrivan.Libs.App.Backup.Contracts;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using FileInfo = Dorrivan.Libs.App.Backup.Contracts.FileInfo;

namespace Dorrivan.Libs.App.Backup.LocalBackup {
  internal class LocalBackupFileLoader : IBackupFileLoader {
    private readonly string _directoryPath;

    public LocalBackupFileLoader(string directoryPath) {
      _directoryPath = directoryPath;
    }

    public Task<System.Collections.Generic.IEnumerable<FileInfo>> ListFilesAsync(CancellationToken cancellationToken) {
      // Lists only top-level *.zip files, newest creation time first. Each entry is tagged with
      // the device name "Local".
      var files = Directory.GetFiles(_directoryPath, "*.zip")
        .Select(f => new FileInfo { DeviceName = "Local", Name = Path.GetFileName(f), Timestamp = File.GetCreationTime(f) })
        .OrderByDescending(fileInfo => fileInfo.Timestamp);

      return Task.FromResult<System.Collections.Generic.IEnumerable<FileInfo>>(files);
    }

    public Task<Stream> ReadFileAsync(FileInfo fileToRead, CancellationToken cancellationToken) {
      // The caller owns the returned file stream and must dispose it. A missing file throws at
      // this point.
      var filePath = Path.Combine(_directoryPath, fileToRead.Name);
      return Task.FromResult<Stream>(File.OpenRead(filePath));
    }
  }
}
