/*
 * Declares writing a stream to backup storage under the given FileInfo, with required cancellation
 * and an optional progress callback.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackupFileSaver
    {
        Task SaveFileAsync(
            Stream stream,
            FileInfo fileInfo,
            CancellationToken cancellationToken,
            BackupProgressCallback backupProgressCallback = null
        );
    }
}
