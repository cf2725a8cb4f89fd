/*
 * Lists available backup files; the cancellation token is nullable and optional.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IFilesLister
    {
        Task<IEnumerable<FileInfo>> ListAvailableBackupFiles(CancellationToken? cancellationToken = null);
    }
}
