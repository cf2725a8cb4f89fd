/*
 * Lists no backup files: ListAvailableBackupFiles ignores the cancellation token and returns an
 * already-completed task holding an empty sequence, not null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.DeviceAppEvo.Droid.Services.iCloudNullObjects
{
    internal class iCloudFilesListerNullObject : IFilesLister
    {
        public Task<IEnumerable<FileInfo>> ListAvailableBackupFiles(CancellationToken? cancellationToken = null)
        {
            return Task.FromResult(System.Linq.Enumerable.Empty<FileInfo>());
        }
    }
}
