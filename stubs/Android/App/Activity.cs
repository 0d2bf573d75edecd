// Plain stand-in for the phone: activities, their attributes and runtime permissions.
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Permission = Android.Content.PM.Permission;

namespace Android.App
{
    public class Activity : Context
    {
        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public Permission CheckSelfPermission(string permission) =>
            Phone.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Asks the person; the answers come back later through OnRequestPermissionsResult. A
        /// permission that the manifest does not declare is denied without asking.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => Phone.DeclaresPermission(p) ? Phone.PermissionPromptAnswer : Permission.Denied).ToArray();
            foreach (var granted in permissions.Where((p, i) => results[i] == Permission.Granted))
                Phone.GrantedPermissions.Add(granted);
            Phone.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The stand-in phone runs Android 9.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Library resource ids need no fixing on the stand-in phone: the app holds all of them.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
