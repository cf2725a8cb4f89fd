/*
 * Row shape of the settings table; each save inserts a new row, and SettingsRepository reads the
 * one with the highest Id.
 */
namespace Dorrivan.DeviceAppEvo.Database.Settings
{
    using System;
    using Libs.App.Extensions;
    using SQLite;

    internal class SettingsDataObject
    {
        /// <summary>
        /// Null means no service contact; otherwise it holds the Id the contact row received on
        /// insert.
        /// </summary>
        public int? ContactId { get; set; }

        public bool EnableLogging { get; set; }

        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public bool IsFirstLaunch { get; set; }

        public bool HasFinishedQuickStart { get; set; }

        public string Language { get; set; }

        public string MelaviewIpAddress { get; set; }

        public bool NotificationsEnabled { get; set; }

        public DateTime Timestamp { get; set; }

        public bool EnableCrashLog { get; set; }

        public bool DisableMelathermConnectivityHelp { get; set; }

        public bool DisablePremiumConnectivityHelp { get; set; }

        public bool DisableMelaviewConnectivityHelp { get; set; }

        public bool PreventDeviceSleepMode { get; set; }

        /// <summary>
        /// ContactId is set afterwards by SaveSettingsToConnection, once the contact has been
        /// inserted.
        /// </summary>
        public static SettingsDataObject FromSettings(Libs.App.Core.SettingsBase origin)
        {
            return origin.CopyTo<SettingsDataObject>();
        }
    }
}
