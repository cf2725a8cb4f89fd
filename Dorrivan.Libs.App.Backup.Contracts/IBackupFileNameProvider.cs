/*
 * Builds a backup file name; the extension defaults to null.
 */
namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackupFileNameProvider
    {
        string CreateBackupFileName(string extension = null);
    }
}
