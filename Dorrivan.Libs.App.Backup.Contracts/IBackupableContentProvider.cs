/*
 * Supplies the array of BackupElement items that should be backed up.
 */
namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackupableContentProvider
    {
        BackupElement[] GetElementsToBackup();
    }
}
