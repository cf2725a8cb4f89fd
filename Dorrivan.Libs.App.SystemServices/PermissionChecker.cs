/*
 * Wraps a plugin permission type in check-and-request flows and caches the latest outcome in
 * HasPermission. The constructor reads the current status once. Each request method checks first,
 * prompts only when permission is not granted, and updates HasPermission. The callback overload
 * adds an iOS-only branch that reports an earlier denial instead of prompting again, based on the
 * static Platform value.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.SystemServices
{
    public class PermissionChecker<TPermission> : BasePermissionChecker, IPermissionChecker where TPermission : BasePermission, new()
    {
        public PermissionChecker()
        {
            // Blocks on the async status check inside the constructor; the check runs on the
            // thread pool so its continuations do not need the calling thread's synchronization context.
            HasPermission = Task.Run(() => CheckPermissionAsync()).Result;
        }

        /// <summary>
        /// Holds the last status this instance saw, not live state; a change made in system
        /// settings appears only after another check.
        /// </summary>
        public bool HasPermission { get; private set; }
        
        public async Task<bool> CheckAndRequestPermissionAsync(Action<Exception> onException)
        {
            try
            {
                HasPermission = await CheckAndRequestPermissionAsync();
                return HasPermission;
            }
            catch (Exception exception)
            {
                // A plugin exception is reported through onException and counted as not granted,
                // and HasPermission keeps its previous value.
                onException.Invoke(exception);
                return false;
            }
        }

        public async Task CheckAndRequestPermissionAsync(Action onGranted, Action onDenied, Action onDeniedPreviously, Action<Exception> onException)
        {
            try
            {
                await CheckAndRequestPermissionAsync(onGranted, onDenied, onDeniedPreviously);
            }
            catch (Exception exception)
            {
                // Also catches exceptions thrown by the caller's own onGranted, onDenied or
                // onDeniedPreviously callbacks.
                onException.Invoke(exception);
            }
        }

        private async Task CheckAndRequestPermissionAsync(Action onGranted, Action onDenied, Action onDeniedPreviously)
        {
            // Order matters: a granted status returns at once; Denied on iOS calls
            // onDeniedPreviously without prompting; any other case, including Denied on other
            // platforms, shows the system request.
            if (await CheckPermissionAsync())
            {
                HasPermission = true;
                onGranted.Invoke();
            }
            else if (await HasBeenDeniedPreviously())
            {
                HasPermission = false;
                onDeniedPreviously.Invoke();
            }
            else if (await RequestPermissionAsync())
            {
                HasPermission = true;
                onGranted.Invoke();
            }
            else
            {
                HasPermission = false;
                onDenied.Invoke();
            }
        }
        
        private async Task<bool> HasBeenDeniedPreviously()
        {
            // Both conditions must hold, so this is false whenever Platform is unset or holds any
            // other string.
            return await CrossPermissions.Current.CheckPermissionStatusAsync<TPermission>() == PermissionStatus.Denied && Platform == "iOS";
        }

        private async Task<bool> CheckAndRequestPermissionAsync()
        {
            if (await CheckPermissionAsync())
            {
                return true;
            }

            if (await RequestPermissionAsync())
            {
                return true;
            }

            return false;
        }

        private async Task<bool> CheckPermissionAsync()
        {
            return await CrossPermissions.Current.CheckPermissionStatusAsync<TPermission>() == PermissionStatus.Granted;
        }

        private async Task<bool> RequestPermissionAsync()
        {
            return await CrossPermissions.Current.RequestPermissionAsync<TPermission>() == PermissionStatus.Granted;
        }
    }
}
