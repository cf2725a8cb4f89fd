/*
 * Contract for downloading a file by name with optional progress reports, then loading, checking,
 * dating and deleting that downloaded file.
 */
using System.IO;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    public interface IDocumentDownloader
    {
        Task DownloadFileAsync(string fileName, ProgressChangedCallback onProgressChanged = null);
        /// <summary>
        /// The stream goes to onLoadedFile, and onFileNotFound takes the case of a missing file.
        /// </summary>
        void LoadDownloadedFile(string fileName, System.Action<Stream> onLoadedFile, System.Action onFileNotFound);
        bool FileExists(string fileName);
        System.DateTime GetFileDate(string fileName);
        void DeleteFile(string fileName);
    }
}
