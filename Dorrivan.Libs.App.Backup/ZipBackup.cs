/*
 * Collects files into one zip archive and hands the finished archive to a backup file saver. The
 * archive is created lazily by the first add or by the save, and it lives in a field between
 * calls. It is dropped after each save attempt. One instance can therefore build several backups
 * one after another, but not two at once.
 */
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Compression.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Unity;

using FileInfo = Dorrivan.Libs.App.Backup.Contracts.FileInfo;

namespace Dorrivan.Libs.App.Backup {
  internal class ZipBackup : IBackup {
    private readonly ITimestampProvider _timestampProvider;
    private readonly string _deviceName;
    private readonly IBackupFileSaver _backupFileSaver;
    private readonly IZipArchiveFactory _zipArchiveFactory;

    /// <summary>
    /// Null means no backup is in progress; the next AddFileAsync or SaveBackupAsync starts a fresh
    /// archive.
    /// </summary>
    private IZipArchive _zipArchive;

    public ZipBackup(IZipArchiveFactory zipArchiveFactory, IBackupFileSaver backupFileSaver, ITimestampProvider timestampProvider, [Dependency("DeviceName")] string deviceName) {
      _zipArchiveFactory = zipArchiveFactory;
      _backupFileSaver = backupFileSaver;
      _timestampProvider = timestampProvider;
      _deviceName = deviceName;
    }

    public async Task AddFileAsync(string fileName, Stream contents) {
      PrepareZipArchive();
      await _zipArchive.AddFileAsync(fileName, contents);
    }

    public async Task SaveBackupAsync(BackupProgressCallback backupProgressCallback = null, CancellationToken? cancellationToken = null) {
      try {
        // Preparing here means a save with no added files still produces an empty archive.
        PrepareZipArchive();
        var fileInfo = CreateFileInfo();
        // A null token becomes a default token, which is never cancelled.
        await _backupFileSaver.SaveFileAsync(_zipArchive.CloseAndGetStream(), fileInfo, cancellationToken ?? new CancellationToken(), backupProgressCallback);
      }
      finally {
        // Cleared even when the save throws, so files added for a failed backup are discarded
        // rather than carried into the next one.
        _zipArchive = null;
      }
    }

    private void PrepareZipArchive() {
      if (_zipArchive == null) {
        _zipArchive = _zipArchiveFactory.CreateZipArchive();
      }
    }

    private FileInfo CreateFileInfo() {
      return new FileInfo {
        Name = $"backup_{_timestampProvider.GetTimestamp():yyyy-MM-dd_HHmmss}.zip",
        MimeType = "application/zip",
        DeviceName = _deviceName
      };
    }
  }
}
