/*
 * Checks that a pending crash report makes AppCenterService ask the user before sending. The test
 * class acts as both the localizer and the settings repository it hands to the service. The test
 * points the static crash report folder at a temporary directory, drops a report into it and
 * answers the consent sheet. The previous folder is put back in finally, since every test shares
 * that static value.
 */
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Dorrivan.Libs.App.AppCenter;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Database.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Microsoft.AppCenter.Crashes;
using Xunit;

namespace DeviceAppEvo.Tests.Platform
{
    [Collection(PhoneState.Name)]
    public class AppCenterTests : IStringLocalizer, ISettingsRepositoryBase
    {
        /// <summary>
        /// Each key comes back unchanged, so the sheet's title and choices can be matched against
        /// resource keys.
        /// </summary>
        public string GetString(string key) => key;

        /// <summary>
        /// Crash logging is on, and SaveSettings discards whatever the service writes back.
        /// </summary>
        public SettingsBase LoadSettings() => new SettingsBase { EnableCrashLog = true };

        public void SaveSettings(SettingsBase settings)
        {
        }

        [Fact]
        public void Crash_reports_wait_for_the_user_s_choice_on_the_consent_sheet()
        {
            var reportFolder = Crashes.ReportFolder;
            var folder = Directory.CreateTempSubdirectory().FullName;
            Crashes.ReportFolder = folder;
            try
            {
                new AppCenterService(this, UserDialogs.Instance, this).Initialize("android=secret");
                File.WriteAllText(Path.Combine(folder, "1.crash"), "crash");

                Assert.True(Crashes.ShouldAwaitUserConfirmation());
                var sheet = UserDialogs.OpenDialogs.Single(d => d.Title == "ConfirmSendError_Title");
                Assert.Equal(new[] { "ConfirmSendError_Send", "ConfirmSendError_AlwaysSend", "ConfirmSendError_DontSend" }, sheet.Choices);
                // Index 1 is the always-send choice in the order checked above. The test then
                // expects the reports to be gone and an always-send marker file to be in the
                // folder.
                sheet.Choose(1);

                Assert.Empty(Directory.GetFiles(folder, "*.crash"));
                Assert.True(File.Exists(Path.Combine(folder, "always-send")));
            }
            finally
            {
                Crashes.ReportFolder = reportFolder;
                Directory.Delete(folder, true);
            }
        }
    }
}
