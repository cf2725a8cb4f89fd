// Stand-in for Plugin.Permissions: one status per permission; a request grants it unless the phone host has set a denial.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Contacts,
        Storage
    }

    /// <summary>
    /// Three of the plugin's statuses; its Disabled and Restricted never occur here.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; }
    }

    public class CameraPermission : BasePermission
    {
        public CameraPermission() : base(Permission.Camera)
        {
        }
    }

    public class ContactsPermission : BasePermission
    {
        public ContactsPermission() : base(Permission.Contacts)
        {
        }
    }

    public class StoragePermission : BasePermission
    {
        public StoragePermission() : base(Permission.Storage)
        {
        }
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        private readonly ConcurrentDictionary<Permission, PermissionStatus> _statuses = new ConcurrentDictionary<Permission, PermissionStatus>();

        /// <summary>Phone host hook: the permissions the user refuses; a refused one also reads as Denied.</summary>
        public ISet<Permission> Denied { get; } = new HashSet<Permission>();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            var permission = new T().Permission;
            return Task.FromResult(IsDenied(permission)
                ? PermissionStatus.Denied
                : _statuses.GetValueOrDefault(permission, PermissionStatus.Unknown));
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            var permission = new T().Permission;
            // No prompt is shown, unlike the plugin: the request grants at once unless Denied
            // holds the permission, and the answer is kept for later checks.
            return Task.FromResult(_statuses[permission] = IsDenied(permission) ? PermissionStatus.Denied : PermissionStatus.Granted);
        }

        private bool IsDenied(Permission permission)
        {
            lock (Denied) return Denied.Contains(permission);
        }
    }
}
