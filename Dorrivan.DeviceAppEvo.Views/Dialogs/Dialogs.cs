/*
 * Turns delete requests for one seal check, several seal checks or a device into localized
 * confirmation prompts and returns the user's answer. Each public method fills a localized message
 * template with one value and passes it to a shared helper, which adds the localized title and
 * Yes/No buttons before showing the dialog.
 */
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.Views.Dialogs
{
    public class Dialogs : IDialogs
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IStringLocalizer _stringLocalizer;

        public Dialogs(IUserDialogs userDialogs, IStringLocalizer stringLocalizer)
        {
            _userDialogs = userDialogs;
            _stringLocalizer = stringLocalizer;
        }

        public async Task<bool> ConfirmSealCheckDeletionAsync(Core.SealCheck sealCheckToDelete)
        {
            // The template's placeholder gets the check's recorded-date display value.
            var message = string.Format(_stringLocalizer.GetString("SealCheckDeleteVerify"),
                sealCheckToDelete.DateRecordedDisplay);

            return await ShowDefaultDeleteConfirmationDialogAsync(message); ;
        }

        public async Task<bool> ConfirmSealChecksDeletionAsync(List<Core.SealCheck> sealChecksToDelete)
        {
            // Only the number of checks is inserted, so a list of 3 fills the template with 3.
            var message = string.Format(_stringLocalizer.GetString("SealChecksDeleteVerify"),
                    sealChecksToDelete.Count);

            return await ShowDefaultDeleteConfirmationDialogAsync(message);
        }

        public async Task<bool> ConfirmDeviceDeletionAsync(string deviceName)
        {
            var message = string.Format(_stringLocalizer.GetString("DeviceDeleteVerify"), deviceName);

            return await ShowDefaultDeleteConfirmationDialogAsync(message);
        }

        /// <summary>
        /// Resolves to true when the user picks the localized Yes button and false when they pick
        /// No.
        /// </summary>
        private async Task<bool> ShowDefaultDeleteConfirmationDialogAsync(string message)
        {
            var title = _stringLocalizer.GetString("Delete");
            var yes = _stringLocalizer.GetString("Yes");
            var no = _stringLocalizer.GetString("No");

            return await _userDialogs.ConfirmAsync(message, title, yes, no);
        }
    }
}
