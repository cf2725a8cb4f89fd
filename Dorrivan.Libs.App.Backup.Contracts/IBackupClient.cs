/*
 * Declares the top-level backup client operations: create a backup, list existing backup files,
 * and restore from one chosen FileInfo.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackupClient
    {
        Task CreateBackupAsync(BackupProgressCallback backupProgressCallback = null, CancellationToken? cancellationToken = null);

        Task RestoreFromBackupAsync(FileInfo backupFileToRestore);

        Task<FileInfo[]> ListBackupFilesAsync();
    }
}
