// Plain stand-in for the phone: notification channels, notifications and toasts, recorded as
// the phone shows them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    public enum NotificationImportance
    {
        High = 4
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public class NotificationChannel : IDisposable
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        public bool ShowBadge { get; private set; }

        public void SetShowBadge(bool showBadge) => ShowBadge = showBadge;

        public void Dispose()
        {
        }
    }

    public class Notification
    {
        internal Notification(string channelId, string title, string text, int smallIcon)
        {
            ChannelId = channelId;
            Title = title;
            Text = text;
            SmallIcon = smallIcon;
        }

        public int Id { get; internal set; }

        public string ChannelId { get; }

        public string Title { get; }

        public string Text { get; }

        public int SmallIcon { get; }
    }

    public class NotificationManager : IDisposable
    {
        internal Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// The context is ignored here; the whole phone shares one manager, much like Android's
        /// single system service.
        /// </summary>
        public static NotificationManager FromContext(Context context) => Phone.NotificationManager;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // In this stub a second channel with an existing id changes nothing, whereas Android
            // updates that channel's name.
            if (!Channels.ContainsKey(channel.Id))
                Channels[channel.Id] = channel;
        }

        /// <summary>
        /// Shows the notification; from Android 8 on, one posted to a channel that does not exist
        /// is dropped.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && !Channels.ContainsKey(notification.ChannelId))
                return;
            notification.Id = id;
            // Every call adds a new record in this stub, while Android replaces a shown
            // notification that has the same id.
            Phone.Notifications.Add(notification);
        }

        public void Dispose()
        {
        }
    }
}

namespace Android.Support.V4.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            private readonly string _channelId;
            private string _title;
            private string _text;
            private int _smallIcon;

            public Builder(Context context, string channelId)
            {
                _channelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _smallIcon = icon;
                return this;
            }

            /// <summary>
            /// The stand-in phone shows every notification with its time, plays no sound, does
            /// not vibrate and dismisses none, so these settings change nothing it records.
            /// </summary>
            public Builder SetShowWhen(bool show) => this;

            public Builder SetSound(Net.Uri sound) => this;

            public Builder SetVibrate(long[] pattern) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Android.App.Notification Build() => new Android.App.Notification(_channelId, _title, _text, _smallIcon);
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Net.Uri GetDefaultUri(RingtoneType type) => Net.Uri.Parse("content://settings/system/notification_sound");
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show() => Phone.Toasts.Add(this);
    }
}
