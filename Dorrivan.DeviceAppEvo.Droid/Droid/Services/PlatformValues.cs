/*
 * Supplies the app's file system locations and package version values on Android. The base folder
 * is the Personal special folder with a trailing separator, and the image folder sits inside it.
 * CreateAppFolders creates these folders and should run before files are written there. Version
 * and build are read fresh from the installed package info on each call.
 */
using Dorrivan.Libs.App.PlatformValues.Contracts;
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Environment = Android.OS.Environment;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    /// <summary>
    /// Keeps every member from being removed by the Xamarin linker.
    /// </summary>
    [Foundation.Preserve(AllMembers = true)]
    public class PlatformValues : IPlatformValues
    {
        public string AppBaseFolder
            => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar;

        public string PrivateExternalFilesDir => Application.Context.GetExternalFilesDir(null).AbsolutePath;
        public string PublicExternalFilesDir => Environment.ExternalStorageDirectory.AbsolutePath;
        public string ImageFolderPath => Path.Combine(AppBaseFolder, "img");
        /// <summary>
        /// Names the same directory as AppBaseFolder, only without the trailing separator.
        /// </summary>
        public string TempFolder => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        public string GetAppDataFileName(string baseFileName) => Path.Combine(AppBaseFolder, baseFileName);

        public void CreateAppFolders()
        {
            Directory.CreateDirectory(AppBaseFolder);
            Directory.CreateDirectory(ImageFolderPath);
            Directory.CreateDirectory(TempFolder);
        }

        /// <summary>
        /// Builds the path under PublicExternalFilesDir, creating that directory first if it is
        /// missing.
        /// </summary>
        public string GetPrivateExternalFileName(string baseFileName)
        {
            if (!Directory.Exists(PublicExternalFilesDir))
            {
                Directory.CreateDirectory(PublicExternalFilesDir);
            }

            return Path.Combine(PublicExternalFilesDir, baseFileName);
        }

        public string GetVersion()
        {
            var context = Application.Context;

            var version = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            return version.VersionName;
        }

        /// <summary>
        /// Returns the numeric version code as text, e.g. 42 becomes "42".
        /// </summary>
        public string GetBuild()
        {
            var context = Application.Context;

            var version = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            return version.VersionCode.ToString();
        }
    }
}
