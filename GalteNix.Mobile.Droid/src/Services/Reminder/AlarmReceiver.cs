/*
 * Receives the broadcast fired by the alarms that ReminderService schedules and turns its title
 * and message extras into a high-importance notification on the Medicine channel, creating that
 * channel first on Android 8 and later.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;

namespace GalteNix.Mobile.Droid.Services.Reminder
{
    [BroadcastReceiver(Enabled = true)]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            string NOTIFICATION_CHANNEL_ID = "Medicine";
            using (NotificationManager notificationManager = NotificationManager.FromContext(context))
            {
                string message = intent.GetStringExtra("message");
                string title = intent.GetStringExtra("title");
                // From Android 8 (API 26) a notification is only shown on an existing channel, so
                // the channel is registered before building.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                     NotificationChannel notificationChannel = null;
                    if (notificationChannel == null)
                    {
                        // The channel ID doubles as its visible name; creating a channel that
                        // already exists doesn't add a second one.
                        notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, NOTIFICATION_CHANNEL_ID, NotificationImportance.High)
                        {
                            LockscreenVisibility = NotificationVisibility.Public
                        };
                        notificationChannel.SetShowBadge(true);
                        notificationManager.CreateNotificationChannel(notificationChannel);
                    }
                    notificationChannel.Dispose();
                }
               
                // Auto-cancel removes the notification once tapped; the builder's channel ID has
                // no effect below Android 8.
                NotificationCompat.Builder notificationBuilder =
                    new NotificationCompat.Builder(context, NOTIFICATION_CHANNEL_ID)
                        .SetContentTitle(title)
                        .SetContentText(message)
                        .SetSmallIcon(Resource.Mipmap.icon)
                        .SetShowWhen(true)
                        .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                        .SetVibrate(new long[0])
                        .SetAutoCancel(true);

                Notification notification = notificationBuilder.Build();
                // Every notification uses ID 0, so a new reminder replaces whichever reminder
                // notification is still showing.
                notificationManager.Notify(0, notification);
            }

        }
    }
}
