/*
 * Downloads named files from a base URI into a local directory through one WebClient, then serves
 * them back from disk. A download first lands in a temporary "name~" file, which is copied over
 * the final name and deleted in every case. A failed transfer therefore leaves any earlier copy
 * untouched. The progress callback lives in a field shared with the WebClient event, so downloads
 * run one after another: each call waits until the client is idle. The remaining methods only
 * resolve names against the directory.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Communication.Contracts;

namespace Dorrivan.Libs.App.Communication
{
    public class DocumentDownloader : IDocumentDownloader
    {
        private readonly string _directory;
        private readonly string _serverUri;
        private readonly WebClient _webClient;
        private ProgressChangedCallback _onProgressChanged;

        public DocumentDownloader(string directory, string serverUri)
        {
            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }
            if (serverUri == null)
            {
                throw new ArgumentNullException(nameof(serverUri));
            }

            _directory = directory;
            _serverUri = EnsureHasTrailingSlash(serverUri);
            _webClient = new WebClient();
            _webClient.DownloadProgressChanged += OnDownloadProgressChanged;
        }

        private static string EnsureHasTrailingSlash(string uri)
        {
            if (uri.EndsWith("/"))
                return uri;
            
            return uri + "/";
        }

        public async Task DownloadFileAsync(string fileName, ProgressChangedCallback onProgressChanged = null)
        {
            // Reported before any waiting, so the caller sees the download begin with zero bytes
            // and an unknown total (-1).
            onProgressChanged?.Invoke(0, -1, 0);
            // WebClient does not allow overlapping operations, so this spins on a pool thread
            // until the previous download finishes.
            await Task.Run(WaitWhileRequestInProgress);

            // Set only after the wait, so progress events from the previous download still go to
            // that download's callback.
            _onProgressChanged = onProgressChanged;
            var tempFilePath = BuildFullPath(fileName + "~");
            var filePath = BuildFullPath(fileName);

            try
            {
                await _webClient.DownloadFileTaskAsync(_serverUri + fileName, tempFilePath);
                // The overwrite flag replaces an existing final file. The copy is made only after
                // the whole transfer has succeeded.
                File.Copy(tempFilePath, filePath, true);
            }
            finally
            {
                // Runs after success and failure alike, so no "~" file is left behind.
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        private string BuildFullPath(string fileName)
        {
            return Path.Combine(_directory, fileName);
        }

        private void WaitWhileRequestInProgress()
        {
            while (_webClient.IsBusy)
            {
            }
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100 and is scaled to a fraction: 45 becomes 0.45.
            _onProgressChanged?.Invoke(e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage/ 100.0);
        }

        /// <summary>
        /// The stream is disposed as soon as onLoadedFile returns, so the callback must finish
        /// reading before it returns.
        /// </summary>
        public void LoadDownloadedFile(string fileName, Action<Stream> onLoadedFile, Action onFileNotFound)
        {
            GetLocalFilePath(fileName, fullPath =>
            {
                using (var fs = File.OpenRead(fullPath))
                {
                    onLoadedFile(fs);
                }
            }, onFileNotFound);
        }

        public void GetLocalFilePath(string fileName, Action<string> onFileExists, Action onFileDoesNoExist)
        {
            if (FileExists(fileName))
            {
                onFileExists(BuildFullPath(fileName));
                return;
            }

            onFileDoesNoExist();
        }

        public bool FileExists(string fileName)
        {
            return File.Exists(BuildFullPath(fileName));
        }

        public DateTime GetFileDate(string fileName)
        {
            // A missing file yields default(DateTime), i.e. DateTime.MinValue; otherwise the last
            // write time in local time.
            return FileExists(fileName) ? File.GetLastWriteTime(BuildFullPath(fileName)) : default(DateTime);
        }

        public void DeleteFile(string fileName)
        {
            File.Delete(BuildFullPath(fileName));
        }
    }
}
