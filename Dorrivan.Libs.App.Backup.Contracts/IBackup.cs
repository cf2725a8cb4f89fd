/*
 * Declares a backup builder: AddFileAsync supplies a named stream, and SaveBackupAsync writes the
 * backup with an optional progress callback and nullable cancellation token.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackup
    {
        Task AddFileAsync(string fileName, Stream contents);

        Task SaveBackupAsync(BackupProgressCallback backupProgressCallback = null, CancellationToken? cancellationToken = null);
    }
}
