/*
 * Events check iCloud availability and start a backup; callbacks report availability, completion
 * or a BackupError.
 */
using System;
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IiCloudBackupViewModel
    {
        event Action CheckiCloudAvailability;
        event Action iCloudBackup;

        void OnCreateBackupFinished();
        void OnBackupError(BackupError error);
        void OnUpdateiCloudAvailability(bool isAvailable);
    }
}
