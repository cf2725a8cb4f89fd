/*
 * Writes one file's content to a path under a target folder. The content comes from a stream
 * factory that runs at most once, on the first write. Restoring joins the relative name to the
 * folder and rejects any result that resolves outside the folder. It then creates missing
 * directories and copies the stream into a newly created or truncated file.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup {
    internal class RestorableFile {
        private readonly string _fileName;
        private readonly Lazy<Stream> _lazyStream;

        public RestorableFile(string fileName, Func<Stream> streamFactory) {
            _fileName = fileName;
            _lazyStream = new Lazy<Stream>(streamFactory);
        }

        private Stream Stream => _lazyStream.Value;

        public async Task RestoreToFolder(string folderPath) {
            // Entries carry the app-relative path with its leading separator, which Combine would
            // take as a rooted path.
            var fullFileName = Path.Combine(folderPath, _fileName.TrimStart('/', '\\'));
            // The check runs before any directory or file is touched. For example, "../x" under
            // /a/app resolves to /a/x and throws IOException.
            EnsureIsInsideFolder(folderPath, fullFileName);
            CreateDirectoryForFile(fullFileName);
            await SaveStreamToFile(fullFileName);
        }

        private static void EnsureIsInsideFolder(string folderPath, string fullFileName) {
            // An empty folder stands for the current directory, and GetFullPath collapses ".."
            // segments before the comparison.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) &&
                !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal)) {
                // The trailing separator stops sibling prefixes from matching. Against the base
                // /a/app, the path /a/app2/x would otherwise pass, but against /a/app/ it fails.
                basePath += Path.DirectorySeparatorChar;
            }

            var targetPath = Path.GetFullPath(string.IsNullOrEmpty(fullFileName) ? "." : fullFileName);
            // The comparison is ordinal and case-sensitive, so a target that differs from the base
            // only in letter case is rejected.
            if (!targetPath.StartsWith(basePath, StringComparison.Ordinal)) {
                throw new IOException($"The file '{fullFileName}' lies outside of the folder '{folderPath}'.");
            }
        }

        private static void CreateDirectoryForFile(string fullFileName) {
            var directory = Path.GetDirectoryName(fullFileName);
            if (directory != null && !Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            }
        }

        private async Task SaveStreamToFile(string fullFileName) {
            // File.Create truncates an existing file. The source stream is not disposed here.
            using (var fileStream = File.Create(fullFileName)) {
                await Stream.CopyToAsync(fileStream);
            }
        }
    }
}
