/*
 * Receives backup progress as a double from the reporting operation.
 */
namespace Dorrivan.Libs.App.Backup.Contracts
{
    public delegate void BackupProgressCallback(double progress);
}
