// Stand-in for Plugin.Permissions (not served here): checks and requests runtime permissions
// through the current activity; the phone gives the answer.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;
using AndroidPermission = Android.Content.PM.Permission;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// The library's Permission enum lists many permissions, such as Camera and Storage; this stub
    /// maps only Location to Android permissions.
    /// </summary>
    public enum Permission
    {
        Unknown,
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }

    /// <summary>
    /// A permission is granted when each Android permission it stands for is.
    /// </summary>
    public class PermissionsImplementation
    {
        private const int RequestCode = 25;
        private static readonly Dictionary<Permission, string[]> _androidPermissions = new Dictionary<Permission, string[]>
        {
            [Permission.Location] = new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" }
        };

        private TaskCompletionSource<Dictionary<Permission, PermissionStatus>> _request;
        private Permission[] _requested;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Status(permission));

        /// <summary>
        /// Asks for the permissions not granted yet; the activity forwards the answers to
        /// <see cref="OnRequestPermissionsResult"/>.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            _requested = permissions;
            _request = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
            var missing = permissions.Where(p => Status(p) != PermissionStatus.Granted).SelectMany(p => _androidPermissions[p]).ToArray();
            if (missing.Any())
                CrossCurrentActivity.Current.Activity.RequestPermissions(missing, RequestCode);
            else
                OnRequestPermissionsResult(RequestCode, missing, new AndroidPermission[0]);
            return _request.Task;
        }

        /// <summary>
        /// The permissions and grantResults arguments are ignored here: each requested permission
        /// is checked again, whereas the library reads each status from the grant results it is
        /// handed.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
            if (requestCode == RequestCode)
                _request?.TrySetResult(_requested.ToDictionary(p => p, Status));
        }

        private static PermissionStatus Status(Permission permission) =>
            _androidPermissions[permission].All(p => CrossCurrentActivity.Current.Activity.CheckSelfPermission(p) == AndroidPermission.Granted)
                ? PermissionStatus.Granted
                : PermissionStatus.Denied;
    }
}
