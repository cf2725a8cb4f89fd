/*
 * Lists the failure kinds a restore operation can report.
 */
namespace Dorrivan.Libs.App.Backup.Contracts
{
    public enum RestoreError
    {
        /// <summary>
        /// As the first member, iCloudNotAvailable has value zero, so an uninitialised RestoreError
        /// reads as it.
        /// </summary>
        iCloudNotAvailable,
        RestoreFailed,
        ListFilesFailed,
        OperationCanceled,
        InsufficientExternalStoragePermission,
        DownloadFileFailed,
        NoInternetConnection,
        CreatingFailed,
        CheckUserLogin,
        WhitelistIsEmpty,
        ErrorRestoring
    }
}
