/*
 * Extends IFilesLister so a restorer can list files and restore one.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IRestore : IFilesLister
    {
        Task RestoreFileAsync(FileInfo fileToRestore, CancellationToken? cancellationToken = null);
    }
}
