// Stand-in for Microsoft.AppCenter.Crashes: crashes are written to a report folder and, at the next start, held for the user's choice; sending is a service not rebuilt, so a report the user lets go is dropped.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation
    {
        DontSend,
        Send,
        AlwaysSend
    }

    public static class Crashes
    {
        private static bool _enabled = true;
        private static bool _started;

        /// <summary>Phone host hook: the folder crash reports are kept in; null keeps none.</summary>
        public static string ReportFolder { get; set; }

        public static Func<bool> ShouldAwaitUserConfirmation { get; set; }

        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            return Task.CompletedTask;
        }

        /// <summary>Send and AlwaysSend let the held reports go, DontSend drops them; AlwaysSend stops asking.</summary>
        public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
        {
            if (ReportFolder == null) return;
            if (userConfirmation == UserConfirmation.AlwaysSend) File.WriteAllText(AlwaysSendFile, string.Empty);
            foreach (var report in Directory.GetFiles(ReportFolder, "*.crash")) File.Delete(report);
        }

        internal static void Start()
        {
            if (_started || ReportFolder == null) return;
            _started = true;
            Directory.CreateDirectory(ReportFolder);
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            {
                if (_enabled) File.WriteAllText(Path.Combine(ReportFolder, $"{DateTime.UtcNow.Ticks}.crash"), e.ExceptionObject.ToString());
            };

            // Reports of the last run are held while the app asks the user, and let go otherwise.
            if (!_enabled || Directory.GetFiles(ReportFolder, "*.crash").Length == 0) return;
            if (File.Exists(AlwaysSendFile) || ShouldAwaitUserConfirmation?.Invoke() != true)
                NotifyUserConfirmation(UserConfirmation.Send);
        }

        private static string AlwaysSendFile => Path.Combine(ReportFolder, "always-send");
    }
}
