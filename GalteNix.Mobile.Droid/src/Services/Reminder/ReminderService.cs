/*
 * Schedules repeating alarms that send AlarmReceiver a broadcast carrying a reminder's title and
 * message, and cancels them by reminder ID.
 */
using System;
using Android.App;
using Android.Content;
using Java.Util;
using Plugin.CurrentActivity;
using GalteNix.Mobile.Models.Reminders;
using GalteNix.Mobile.Services.Reminder;

namespace GalteNix.Mobile.Droid.Services.Reminder
{
    public class ReminderService : IReminderService
    {
        public global::Android.Content.Context AndroidContext { get; set; }
        public void AddReminder(string title, string message, Models.Reminders.Reminder reminder)
        {
            Context context = AndroidContext is null ? CrossCurrentActivity.Current.Activity : AndroidContext;
            Intent notificationIntent = new Intent(context, typeof(AlarmReceiver));
            notificationIntent.PutExtra("message", message);
            notificationIntent.PutExtra("title", title);
            // The reminder ID is the request code, so each reminder gets its own pending intent
            // and rescheduling one replaces its extras.
            PendingIntent resultPendingIntent = PendingIntent.GetBroadcast(context, reminder.Id, notificationIntent, PendingIntentFlags.UpdateCurrent);
            AlarmManager alarmManager = (AlarmManager)context.GetSystemService(global::Android.Content.Context.AlarmService);

            DateTime createdDateTime = reminder.CreatedTime;
            Calendar calendar = Calendar.Instance;
            // E.g. created at 08:30 with Hour 2 and Minute 15: first alarm 10:45 today, repeating
            // every 135 minutes, which is 8,100,000 ms.
            DateTime firstAlarm = createdDateTime.AddHours(reminder.Hour).AddMinutes(reminder.Minute);
            // Only hour and minute are set on today's date; seconds and milliseconds stay those of
            // the current time.
            calendar.Set(CalendarField.HourOfDay, firstAlarm.Hour);
            calendar.Set(CalendarField.Minute, firstAlarm.Minute);
            int intervalInMinutes = (reminder.Hour * 60) + (reminder.Minute);

            alarmManager.SetRepeating(AlarmType.RtcWakeup, calendar.TimeInMillis, 60000 * intervalInMinutes, resultPendingIntent);
        }

        public void CancelReminder(int reminderId)
        {
            Context context = CrossCurrentActivity.Current.Activity;
            Intent notificationIntent = new Intent(context, typeof(AlarmReceiver));
            // Same request code and target class as AddReminder, so this finds that reminder's
            // pending intent; extras don't affect the match.
            PendingIntent broadcast = PendingIntent.GetBroadcast(context, reminderId, notificationIntent, PendingIntentFlags.CancelCurrent);
            broadcast.Cancel();
        }
    }
}
