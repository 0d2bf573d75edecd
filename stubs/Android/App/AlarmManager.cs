// Plain stand-in for the phone: alarms that fire when the phone's clock passes them.
using System;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.App
{
    public enum AlarmType
    {
        RtcWakeup = 0
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
        CancelCurrent = 268435456
    }

    public class AlarmManager
    {
        /// <summary>
        /// Sets the alarm of <paramref name="operation"/>, replacing the one it had. A time already
        /// past fires at once; an interval of 0 fires once.
        /// </summary>
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            var triggerAt = DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).LocalDateTime;
            Phone.ChangeAlarms(alarms =>
            {
                alarms.RemoveAll(a => a.Operation == operation);
                alarms.Add(new Alarm(operation, triggerAt, TimeSpan.FromMilliseconds(intervalMillis)));
                return alarms;
            });
            Phone.Post(Phone.FireDueAlarms);
        }
    }

    /// <summary>
    /// A broadcast to send later, known by its request code and the receiver its intent names.
    /// </summary>
    public class PendingIntent
    {
        private PendingIntent(int requestCode, Intent intent)
        {
            RequestCode = requestCode;
            Intent = intent;
        }

        public int RequestCode { get; }

        public Intent Intent { get; private set; }

        /// <summary>
        /// Returns the pending intent of that request code and receiver, with this intent's extras
        /// (UpdateCurrent), or cancels it and makes a new one (CancelCurrent).
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Phone.ChangeAlarms(alarms =>
        {
            var existing = Phone.PendingIntents.FirstOrDefault(p => p.RequestCode == requestCode && p.Intent.ComponentType == intent.ComponentType);
            if (existing != null && flags.HasFlag(PendingIntentFlags.CancelCurrent))
            {
                existing.Cancel();
                existing = null;
            }

            if (existing == null)
            {
                existing = new PendingIntent(requestCode, intent);
                Phone.PendingIntents.Add(existing);
            }
            existing.Intent = intent;
            return existing;
        });

        /// <summary>
        /// Drops the pending intent and every alarm set with it.
        /// </summary>
        public void Cancel() => Phone.ChangeAlarms(alarms =>
        {
            Phone.PendingIntents.Remove(this);
            return alarms.RemoveAll(a => a.Operation == this);
        });
    }

    /// <summary>
    /// An alarm as the phone holds it; <see cref="TriggerAt"/> moves on by the interval each time
    /// it fires.
    /// </summary>
    public class Alarm
    {
        internal Alarm(PendingIntent operation, DateTime triggerAt, TimeSpan interval)
        {
            Operation = operation;
            TriggerAt = triggerAt;
            Interval = interval;
        }

        public PendingIntent Operation { get; }

        public DateTime TriggerAt { get; internal set; }

        public TimeSpan Interval { get; }
    }
}

namespace Java.Util
{
    public enum CalendarField
    {
        HourOfDay = 11,
        Minute = 12
    }

    /// <summary>
    /// A point in time on the phone's clock.
    /// </summary>
    public class Calendar
    {
        private DateTime _time;

        public static Calendar Instance => new Calendar { _time = Android.StandIn.Phone.Now };

        public long TimeInMillis => new DateTimeOffset(_time).ToUnixTimeMilliseconds();

        public void Set(CalendarField field, int value) =>
            _time = field == CalendarField.HourOfDay ? _time.AddHours(value - _time.Hour) : _time.AddMinutes(value - _time.Minute);
    }
}
