using Dorrivan.Libs.App.Backup.Contracts;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.GoogleDrive
{
    public interface IResumableUploader
    {
        /// <summary>
        /// The token is write-only, so callers can supply it but never read it back.
        /// </summary>
        string Token { set; }
        /// <summary>
        /// Uploads the stream's contents for the described item and returns a GoogleDriveItem.
        /// </summary>
        Task<GoogleDriveItem> UploadAsync(GoogleDriveItem itemToUpload, Stream contents, CancellationToken cancellationToken, BackupProgressCallback backupProgressCallback = null);
    }
}
