/*
 * Re-creates reminder alarms after the device restarts, since alarms set with AlarmManager don't
 * survive a reboot; it loads stored reminders, reschedules every activated one through
 * ReminderService and reports the count in a toast.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using GalteNix.Mobile.Repository;
using GalteNix.Mobile.Repository.Reminders;

namespace GalteNix.Mobile.Droid.Services.Reminder
{
    [BroadcastReceiver]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    public class BootCompletedBroadcastMessageReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Other actions are ignored, so the receiver does nothing unless sent the boot action.
            if (intent.Action == "android.intent.action.BOOT_COMPLETED")
            {
                ReminderRepository repository = new ReminderRepository(new SyvoNixDatabase());              
                var reminders = repository.GetItems();

                int remindersConfigured = 0;
                // The receiver's context is passed because no activity may be running at boot, so
                // ReminderService can't rely on falling back to the current activity.
                var reminderService = new ReminderService()
                {
                    AndroidContext = context                  
                };
                foreach (var reminder in reminders)
                {
                    if (reminder.Activated)
                    {
                        reminderService.AddReminder(
                              "Medicine Time",
                              $"It's time to take the medicine: {reminder.Description}",
                              reminder);
                        remindersConfigured++;
                    }
                }
                Toast.MakeText(context, $"{remindersConfigured} alarm(s) set", ToastLength.Long).Show();
            }
        }
    }
}
