// Plain stand-in for the phone: contexts, intents and broadcast receivers.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Android.Content
{
    public class Context
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";

        /// <summary>
        /// Only the alarm and notification services are served here; any other name gives null,
        /// including names that Android itself serves.
        /// </summary>
        public object GetSystemService(string name) =>
            name == AlarmService ? Phone.AlarmManager : name == NotificationService ? (object)Phone.NotificationManager : null;

        /// <summary>
        /// Hands the intent to the app that opens its URI scheme; the phone records it.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            // The target is chosen by the URI scheme alone, with the action and package ignored.
            // Where no app matches, this stub throws InvalidOperationException, whereas Android
            // throws ActivityNotFoundException.
            if (!Phone.InstalledSchemes.Contains(intent.Data?.Scheme ?? ""))
                throw new InvalidOperationException($"No activity found to handle {intent.Action} {intent.Data}.");
            Phone.StartedActivities.Add(intent);
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";

        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(string action, Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public string Action { get; }

        public Net.Uri Data { get; }

        public string Package { get; private set; }

        internal Type ComponentType { get; }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string _uriString;

        private Uri(string uriString)
        {
            _uriString = uriString;
        }

        /// <summary>
        /// A string with no colon gives back the whole string here, while Android's Uri gives a
        /// null scheme for a relative URI.
        /// </summary>
        public string Scheme => _uriString.Split(':')[0];

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _uriString;
    }
}
