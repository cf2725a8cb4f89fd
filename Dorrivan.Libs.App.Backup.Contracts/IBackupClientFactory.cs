/*
 * Produces either a local or a remote IBackupClient for callers.
 */
namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackupClientFactory
    {
        IBackupClient CreateLocalBackupClient();

        IBackupClient CreateRemoteBackupClient();
    }
}
