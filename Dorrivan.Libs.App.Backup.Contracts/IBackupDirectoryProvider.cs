/*
 * Supplies the base directory path used for backup storage.
 */
namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackupDirectoryProvider
    {
        string GetBackupBaseDirectory();
    }
}
