/*
 * Internal restore origins; Unknown is zero and so the default value.
 */
namespace Dorrivan.DeviceAppEvo.Views.Settings.RestoreBackup
{
    internal enum RestoreSource
    {
        Unknown,
        Local,
        GoogleDrive,
        iCloud
    }
}
