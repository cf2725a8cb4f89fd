using System;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace Dorrivan.DeviceAppEvo.Views
{
    /// <summary>
    /// This extension method adds a delayed toast available for UserDialogs
    /// </summary>
    internal static class UserDialogsExtensions
    {
        /// <summary>
        /// Shows a toast with a delay after the toast needed to be closed
        /// </summary>
        /// <param name="userDialogsInstance">Extension for user dialogs</param>
        /// <param name="toastMessage">Toast message</param>
        /// <param name="millisecondsDelay">Milliseconds to wait before toast is displayed</param>
        public static async Task ToastDelayed(this IUserDialogs userDialogsInstance, string toastMessage,
            int millisecondsDelay = 500)
        {
            // The delay runs before the toast, so callers awaiting this return only after it is
            // shown; a negative value other than -1 makes Task.Delay throw.
            await Task.Delay(TimeSpan.FromMilliseconds(millisecondsDelay));
            // Shown on whatever context resumes after the await, not necessarily the caller's
            // thread.
            userDialogsInstance.Toast(toastMessage);
        }
    }
}
