/*
 * Pairs a file's absolute location with its path relative to the app, describing one item to back
 * up.
 */
namespace Dorrivan.Libs.App.Backup.Contracts
{
    public class BackupElement
    {
        public BackupElement(string fullPath, string appRelativePath)
        {
            FullPath = fullPath;
            AppRelativePath = appRelativePath;
        }

        public string FullPath { get; }

        public string AppRelativePath { get; }
    }
}
