/*
 * Lists the failure kinds a backup operation can report, from platform-specific storage problems
 * to connectivity, permissions and file operations.
 */
namespace Dorrivan.Libs.App.Backup.Contracts
{
    public enum BackupError
    {
        /// <summary>
        /// As the first member, Default has value zero, so an uninitialised BackupError reads as
        /// Default.
        /// </summary>
        Default,
        iCloudNotAvailable,
        iCloudBackupFailed,
        InsufficientExternalStoragePermission,
        ConnectionFailed,
        NotAuthentificated,
        Unknown,
        MissingPermission,
        NoInternetConnection,
        CannotFetchFileMetadata,
        CannotSaveFile
    }
}
