/*
 * Backups are listed and restored from three sources, local storage, Google Drive and iCloud, each
 * with its own pair of events; callbacks report success, errors, progress and loading.
 */
using System;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IRestoreBackupViewModel
    {
        FileInfo[] Files { get; set; }
        /// <summary>
        /// Func&lt;Task&gt; events let a subscriber's work be awaited; with several subscribers,
        /// invoking returns only the last one's task.
        /// </summary>
        event Func<Task> GetGoogleDriveFiles;
        event Func<Task> GetiCloudFiles;
        event Func<Task> GetLocalFiles;
        event Func<FileInfo, Task> RestoreGoogleDriveBackup;
        event Func<FileInfo, Task> RestoreiCloudBackup;
        event Func<FileInfo, Task> RestoreLocalBackup;

        void RestoredBackupSuccessfully();
        void OnError(RestoreError error);
        void OnProgressUpdated(double progress);
        void ShowLoading();
        void HideLoading();
    }
}
