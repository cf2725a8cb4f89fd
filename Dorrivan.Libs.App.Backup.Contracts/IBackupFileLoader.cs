/*
 * Declares listing stored backup files and opening one as a stream, both cancellable through a
 * required token.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackupFileLoader
    {
        Task<IEnumerable<FileInfo>> ListFilesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Stream is written fully qualified here although System.IO is imported.
        /// </summary>
        Task<System.IO.Stream> ReadFileAsync(FileInfo fileToRead, CancellationToken cancellationToken);
    }
}
