// Plain stand-in for the phone: its main thread, clock, data folder, installed app and what a
// person answers. The example and the tests drive the phone through this class.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Internals;
using Permission = Android.Content.PM.Permission;

namespace Android.StandIn
{
    public static class Phone
    {
        private static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";
        private static readonly List<Alarm> _alarms = new List<Alarm>();
        private static MainLooper _looper;
        private static TimeSpan _clockOffset;
        private static Assembly _app;
        private static XDocument _manifest;

        /// <summary>
        /// The app's data folder (preferences and databases).
        /// </summary>
        public static string DataDirectory { get; private set; }

        public static DateTime Now => DateTime.Now + _clockOffset;

        /// <summary>
        /// The position the phone last knew, or null when it has none.
        /// </summary>
        public static (double Latitude, double Longitude)? LastKnownLocation { get; set; }

        /// <summary>
        /// Answers given to alerts, in order; an alert with no answer left is cancelled.
        /// </summary>
        public static Queue<bool> AlertAnswers { get; } = new Queue<bool>();

        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        /// <summary>
        /// What the person answers when the app asks for a permission.
        /// </summary>
        public static Permission PermissionPromptAnswer { get; set; }

        public static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();

        /// <summary>
        /// URI schemes that an app on the phone opens.
        /// </summary>
        public static HashSet<string> InstalledSchemes { get; } = new HashSet<string> { "tel", "geo", "google.navigation", "http", "https" };

        public static List<Intent> StartedActivities { get; } = new List<Intent>();

        public static List<Notification> Notifications { get; } = new List<Notification>();

        public static List<Toast> Toasts { get; } = new List<Toast>();

        /// <summary>
        /// The alarms set now; apps set and cancel them from any thread.
        /// </summary>
        public static IReadOnlyList<Alarm> Alarms
        {
            get
            {
                lock (_alarms)
                    return _alarms.ToList();
            }
        }

        public static Context ApplicationContext { get; } = new Context();

        internal static AlarmManager AlarmManager { get; } = new AlarmManager();

        internal static NotificationManager NotificationManager { get; } = new NotificationManager();

        internal static List<PendingIntent> PendingIntents { get; } = new List<PendingIntent>();

        internal static bool IsMainThread => Thread.CurrentThread == _looper?.Thread;

        /// <summary>
        /// Turns on a fresh phone whose data folder is <paramref name="dataDirectory"/> (kept as it
        /// is, so a phone can be started again).
        /// </summary>
        public static void Start(string dataDirectory)
        {
            Directory.CreateDirectory(dataDirectory);
            DataDirectory = dataDirectory;
            _looper = new MainLooper();
            _clockOffset = TimeSpan.Zero;
            LastKnownLocation = null;
            PermissionPromptAnswer = Permission.Denied;
            foreach (var list in new System.Collections.IList[] { Alerts, StartedActivities, Notifications, Toasts, _alarms, PendingIntents })
                list.Clear();
            AlertAnswers.Clear();
            GrantedPermissions.Clear();
            NotificationManager.Channels.Clear();
        }

        /// <summary>
        /// Starts the installed app <paramref name="appAssembly"/> as the launcher does: creates its
        /// activity marked MainLauncher and runs its create step.
        /// </summary>
        public static Activity Launch(string appAssembly)
        {
            _app = Assembly.Load(appAssembly);
            var manifestPath = Path.Combine(Path.GetDirectoryName(_app.Location), "Properties", "AndroidManifest.xml");
            _manifest = File.Exists(manifestPath) ? XDocument.Load(manifestPath) : new XDocument(new XElement("manifest"));
            var activityType = _app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.PerformCreate(null);
            return activity;
        }

        /// <summary>
        /// Restarts the phone: alarms are lost and BOOT_COMPLETED goes to each receiver of the app
        /// that declares it, when the manifest asks for RECEIVE_BOOT_COMPLETED.
        /// </summary>
        public static void Reboot()
        {
            lock (_alarms)
            {
                _alarms.Clear();
                PendingIntents.Clear();
            }
            if (!DeclaresPermission("android.permission.RECEIVE_BOOT_COMPLETED"))
                return;

            foreach (var receiverType in _app.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)))
            {
                var filter = receiverType.GetCustomAttribute<IntentFilterAttribute>();
                if (filter != null && filter.Actions.Contains(Intent.ActionBootCompleted))
                    Deliver(new Intent(Intent.ActionBootCompleted), receiverType);
            }
        }

        /// <summary>
        /// Moves the clock on, firing each alarm it passes on the main thread, repeating ones again
        /// after each interval.
        /// </summary>
        public static void AdvanceClock(TimeSpan time)
        {
            _clockOffset += time;
            FireDueAlarms();
        }

        /// <summary>
        /// Runs the main thread's queued work until <paramref name="condition"/> holds; throws when
        /// it still does not after <paramref name="timeout"/> (10 s by default).
        /// </summary>
        public static void RunUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("The phone did not reach the expected state in time.");
                _looper.RunQueued(TimeSpan.FromMilliseconds(10));
            }
        }

        /// <summary>
        /// Runs the main thread's queued work for <paramref name="time"/>, e.g. while an animation
        /// or a typing pause passes.
        /// </summary>
        public static void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            RunUntil(() => DateTime.UtcNow >= end, time + TimeSpan.FromSeconds(1));
        }

        internal static void Post(Action action) => _looper.Post(_ => action(), null);

        /// <summary>
        /// Makes the calling thread the main thread, with the phone's queue as its context.
        /// </summary>
        internal static void EnterMainThread()
        {
            _looper.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(_looper);
        }

        internal static bool DeclaresPermission(string permission) =>
            _manifest.Root.Elements("uses-permission").Any(e => (string)e.Attribute(_android + "name") == permission);

        internal static void Deliver(Intent intent, Type receiverType) =>
            ((BroadcastReceiver)Activator.CreateInstance(receiverType)).OnReceive(ApplicationContext, intent);

        /// <summary>
        /// Runs <paramref name="change"/> on the alarms and pending intents, which apps change from
        /// any thread.
        /// </summary>
        internal static T ChangeAlarms<T>(Func<List<Alarm>, T> change)
        {
            lock (_alarms)
                return change(_alarms);
        }

        internal static void FireDueAlarms()
        {
            Alarm due;
            while ((due = ChangeAlarms(alarms => NextDue(alarms))) != null)
                Deliver(due.Operation.Intent, due.Operation.Intent.ComponentType);
        }

        private static Alarm NextDue(List<Alarm> alarms)
        {
            var due = alarms.Where(a => a.TriggerAt <= Now).OrderBy(a => a.TriggerAt).FirstOrDefault();
            if (due != null && due.Interval > TimeSpan.Zero)
                due.TriggerAt += due.Interval;
            else if (due != null)
                alarms.Remove(due);
            return due;
        }

        /// <summary>
        /// The main thread's message queue; work posted from any thread runs when the phone is run.
        /// </summary>
        private class MainLooper : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue =
                new BlockingCollection<(SendOrPostCallback, object)>();

            public Thread Thread { get; set; }

            public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void RunQueued(TimeSpan wait)
            {
                if (!_queue.TryTake(out var work, wait))
                    return;
                do
                    work.Callback(work.State);
                while (_queue.TryTake(out work));
            }
        }
    }
}
