/*
 * Writes one restored file beneath the app base folder. The file is given by an app-relative path
 * and a content stream, and the folder is injected under the name "AppBaseFolder".
 */
using System.IO;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;
using Unity;

namespace Dorrivan.Libs.App.Backup {
    internal class FileRestorer : IFileRestorer {
        private readonly string _appBaseFolder;

        public FileRestorer([Dependency("AppBaseFolder")] string appBaseFolder) {
            _appBaseFolder = appBaseFolder;
        }

        public Task RestoreFileAsync(string relativeFilePath, Stream stream) {
            // The stream is wrapped in a factory, so RestorableFile reads it only when it writes
            // the file.
            var restoreableFile = new RestorableFile(relativeFilePath, () => stream);
            return restoreableFile.RestoreToFolder(_appBaseFolder);
        }
    }
}
