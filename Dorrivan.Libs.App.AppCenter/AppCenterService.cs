/*
 * Starts the App Center crash reporter and lets the user choose whether pending crash reports are
 * sent. Initialize runs first: it installs the confirmation callback, applies the stored crash-log
 * switch, then starts the SDK. EnableCrashLog flips that switch later at runtime.
 */
using Acr.UserDialogs;
using Dorrivan.Libs.App.AppCenter.Contracts;
using Dorrivan.Libs.App.Database.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.Globalization.Contracts;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace Dorrivan.Libs.App.AppCenter
{
    public class AppCenterService : IAppCenterService
    {
        private readonly IStringLocalizer _stringLocalizer;
        private readonly IUserDialogs _userDialogs;
        private readonly ISettingsRepositoryBase _settingsRepository;

        public AppCenterService(IStringLocalizer stringLocalizer, IUserDialogs userDialogs, ISettingsRepositoryBase settingsRepository)
        {
            _stringLocalizer = stringLocalizer;
            _userDialogs = userDialogs;
            _settingsRepository = settingsRepository;
        }

        public void Initialize(string secret)
        {
            // Set before Start so the callback is in place when the SDK finds crash reports left
            // from a previous run.
            Crashes.ShouldAwaitUserConfirmation = AwaitUserConfirmation;
            // The enabled state comes from the stored "EnableCrashLog" setting, and the returned
            // task is not awaited.
            Crashes.SetEnabledAsync(_settingsRepository.GetValue<bool>("EnableCrashLog"));
            Microsoft.AppCenter.AppCenter.Start(
                secret,
                typeof(Crashes));
        }

        public void EnableCrashLog(bool enableCrashLog)
        {
            // Changes only the SDK state and does not write the stored setting that Initialize
            // reads.
            Crashes.SetEnabledAsync(enableCrashLog);
        }

        /// <summary>
        /// Returning true makes the SDK hold the reports until NotifyUserConfirmation is called;
        /// the sheet returns at once, and the chosen option's action gives that answer later.
        /// </summary>
        bool AwaitUserConfirmation()
        {
            _userDialogs.ActionSheet(new ActionSheetConfig()
            {
                Title = _stringLocalizer.GetString("ConfirmSendError_Title"),
                Message = _stringLocalizer.GetString("ConfirmSendError_Message"),
                Options = new List<ActionSheetOption>()
                {
                    new ActionSheetOption(
                        _stringLocalizer.GetString("ConfirmSendError_Send"),
                        () => Crashes.NotifyUserConfirmation(UserConfirmation.Send)),
                    new ActionSheetOption(
                        _stringLocalizer.GetString("ConfirmSendError_AlwaysSend"),
                        ()=> Crashes.NotifyUserConfirmation(UserConfirmation.AlwaysSend)),
                    new ActionSheetOption(
                        _stringLocalizer.GetString("ConfirmSendError_DontSend"),
                        ()=> Crashes.NotifyUserConfirmation(UserConfirmation.DontSend))
                }
            });

            return true;
        }
    }
}
