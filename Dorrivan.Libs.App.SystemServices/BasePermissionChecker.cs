/*
 * Factory methods that each return a new PermissionChecker for camera, contacts or storage over
 * the matching plugin permission type, plus the static Platform value those checkers read.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Dorrivan.Libs.App.SystemServices
{
    public class BasePermissionChecker
    {
        /// <summary>
        /// PermissionChecker reads this for its iOS-only branch, which applies only when the value
        /// is exactly "iOS".
        /// </summary>
        public static string Platform { get; set; }

        public static IPermissionChecker CreateCameraPermissionChecker()
        {
            return Create<CameraPermission>();
        }

        public static IPermissionChecker CreateContactsPermissionChecker()
        {
            return Create<ContactsPermission>();
        }

        public static IPermissionChecker CreateExternalStoragePermissionChecker()
        {
            return Create<StoragePermission>();
        }

        internal static IPermissionChecker Create<TPermission>() where TPermission : BasePermission, new()
        {
            return new PermissionChecker<TPermission>();
        }
    }
}
