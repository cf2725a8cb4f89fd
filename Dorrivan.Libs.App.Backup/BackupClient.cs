/*
 * Runs a backup or a restore through injected collaborators. Creating a backup asks the content
 * provider for the elements to save. It hands each element's file to the IBackup under its
 * app-relative path, one at a time, and then asks the same IBackup to save. Listing and restoring
 * pass straight through to the IRestore.
 */
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.FileIO.Contracts;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using FileInfo = Dorrivan.Libs.App.Backup.Contracts.FileInfo;

namespace Dorrivan.Libs.App.Backup {
  internal class BackupClient : IBackupClient {
    private readonly IBackupableContentProvider _backupableContentProvider;
    private readonly IBackup _backup;
    private readonly IFileAccess _fileAccess;
    private readonly IRestore _restore;
    
    public BackupClient(IBackup backup, IBackupableContentProvider backupableContentProvider, IFileAccess fileAccess, IRestore restore) {
      _backup = backup;
      _backupableContentProvider = backupableContentProvider;
      _fileAccess = fileAccess;
      _restore = restore;
    }

    /// <summary>
    /// The order matters: every element is added before the save. The progress callback and the
    /// token reach only the save step, so the adding phase can be neither reported nor cancelled.
    /// </summary>
    public async Task CreateBackupAsync(BackupProgressCallback backupProgressCallback = null, CancellationToken? cancellationToken = null) {
      var elementsToAdd = GetFilesToAdd();
      await AddElementsToBackup(elementsToAdd);
      await _backup.SaveBackupAsync(backupProgressCallback, cancellationToken);
    }

    public async Task RestoreFromBackupAsync(FileInfo backupFileToRestore) {
      await _restore.RestoreFileAsync(backupFileToRestore);
    }

    public async Task<FileInfo[]> ListBackupFilesAsync() {
      var filesAvailableToRestore = await _restore.ListAvailableBackupFiles();
      return filesAvailableToRestore.ToArray();
    }

    private async Task AddBackupElement(BackupElement backupElement) {
      // The whole file is read into a byte array before it is wrapped, so memory use grows with
      // the largest element.
      var fileContents = new MemoryStream(_fileAccess.ReadAllBytes(backupElement.FullPath));
      await _backup.AddFileAsync(backupElement.AppRelativePath, fileContents);
    }

    private async Task AddElementsToBackup(BackupElement[] elementsToAdd) {
      // Each add is awaited before the next starts, so calls on the shared IBackup never overlap.
      foreach (var backupElement in elementsToAdd) {
        await AddBackupElement(backupElement);
      }
    }

    private BackupElement[] GetFilesToAdd() {
      return _backupableContentProvider.GetElementsToBackup();
    }
  }
}
