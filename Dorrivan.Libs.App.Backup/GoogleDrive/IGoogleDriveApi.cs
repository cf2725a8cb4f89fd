/*
 * Declares asynchronous Google Drive operations. Folders are found, checked, created and listed by
 * name, while downloads take an item id. Every method takes a CancellationToken.
 */
using Dorrivan.Libs.App.Backup.Contracts;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.GoogleDrive
{
    public interface IGoogleDriveApi
    {
        Task<bool> FolderExists(string folderName, CancellationToken cancellationToken);
        Task<GoogleDriveItem> GetFolder(string folderName, CancellationToken cancellationToken);
        /// <summary>
        /// The metadata describes the file to create in the target folder. Progress reporting is
        /// optional because the callback defaults to null.
        /// </summary>
        Task<GoogleDriveItem> UploadFileToFolder(GoogleDriveItem metadata, Stream fileContents, CancellationToken cancellationToken, BackupProgressCallback backupProgressCallback = null);
        Task<GoogleDriveItem> CreateFolder(string folderName, CancellationToken cancellationToken);
        Task<GoogleDriveItemList> ListFilesInFolder(string folderName, CancellationToken cancellationToken);
        Task<Stream> DownloadFileAsync(string id, CancellationToken cancellationToken);
    }
}
