/*
 * Builds the backup base directory by appending a fixed "MELAconnect" folder to the platform's
 * public external files directory; nothing is created on disk here.
 */
using System.IO;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.PlatformValues.Contracts;
using Xamarin.Essentials;

namespace Dorrivan.DeviceAppEvo
{
    public class BackupDirectoryProvider : IBackupDirectoryProvider
    {
        private readonly IPlatformValues _platformValues;

        public BackupDirectoryProvider(IPlatformValues platformValues)
        {
            _platformValues = platformValues;
        }

        public string GetBackupBaseDirectory()
        {
            return Path.Combine(_platformValues.PublicExternalFilesDir, "MELAconnect");
        }
    }
}
