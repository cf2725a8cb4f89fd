/*
 * Turns a configured list of paths into backup elements. Each element pairs an absolute file path
 * with that path relative to the app base folder. A directory adds its top-level files, a plain
 * file is added as it is, and a path that exists as neither is skipped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.DeviceAppEvo
{
    internal class BackupableContentProvider : IBackupableContentProvider
    {
        private readonly string _appBaseFolder;
        private readonly string[] _elementsToBackup;

        public BackupableContentProvider(string appBaseFolder, string[] elementsToBackup)
        {
            _appBaseFolder = appBaseFolder;
            _elementsToBackup = elementsToBackup;
        }

        public BackupElement[] GetElementsToBackup()
        {
            List<BackupElement> filesToAdd = new List<BackupElement>();

            foreach (string currentPath in _elementsToBackup)
            {
                // Both checks run for every path. Directory.Exists and File.Exists never both hold
                // for one path, so at most one of them adds anything.
                CheckElementType(currentPath, IsDirectory, path => { AddElementsFromDirectory(filesToAdd, path); });
                CheckElementType(currentPath, IsFile, path => { AddFile(filesToAdd, path); });
            }

            return filesToAdd.ToArray();
        }

        private void CheckElementType(string value, System.Predicate<string> isElementType,
            System.Action<string> onIsElementType)
        {
            if (isElementType.Invoke(value))
            {
                onIsElementType.Invoke(value);
            }
        }

        private bool IsDirectory(string elementToUpload)
        {
            return Directory.Exists(elementToUpload);
        }

        private void AddElementsFromDirectory(List<BackupElement> filesBackup, string directory)
        {
            filesBackup.AddRange(GetElementsForDirectory(directory));
        }

        private bool IsFile(string element)
        {
            return File.Exists(element);
        }

        private void AddFile(List<BackupElement> filesToBackup, string filePath)
        {
            string relativePath = GetAppRelativePath(filePath);
            filesToBackup.Add(new BackupElement(filePath, relativePath));
        }

        private IEnumerable<BackupElement> GetElementsForDirectory(string directoryPath)
        {
            // Directory.GetFiles does not recurse, so files inside subfolders are not included.
            var files = Directory.GetFiles(directoryPath);
            foreach (var file in files)
            {
                string absoluteFilePath = Path.Combine(directoryPath, file);
                string relativeFilePath = GetAppRelativePath(absoluteFilePath);

                yield return new BackupElement(absoluteFilePath, relativeFilePath);
            }
        }

        private string GetAppRelativePath(string filePath)
        {
            // The relative path is made by removing every occurrence of the base folder text. For
            // example, base "/data/app" and "/data/app/db/x.db" give "/db/x.db", which keeps the
            // leading separator.
            return filePath.Replace(_appBaseFolder, string.Empty);
        }
    }
}
