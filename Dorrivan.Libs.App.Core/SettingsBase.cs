/*
 * Plain settings values: a language, a service contact and flags for notifications, logging, crash
 * logs, finished quick start, first launch and demo mode, each false by default.
 */
namespace Dorrivan.Libs.App.Core
{
    public class SettingsBase
    {
        public string Language { get; set; }
        public Contact ServiceContact { get; set; }
        public bool NotificationsEnabled { get; set; }
        public bool EnableLogging { get; set; }
        public bool EnableCrashLog { get; set; }
        public bool HasFinishedQuickStart { get; set; }
        public bool IsFirstLaunch { get; set; }
        public bool EnableDemoMode { get; set; }
    }
}
