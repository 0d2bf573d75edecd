using System;
using System.Linq;
using Android.App;
using Android.StandIn;
using GalteNix.Mobile.Models.Reminders;
using GalteNix.Mobile.ViewModels;
using GalteNix.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace GalteNix.Mobile.Tests
{
    public class ReminderTests : PhoneTest
    {
        private RemindersPage OpenReminders()
        {
            StartApp();
            return ShowTab<RemindersPage>();
        }

        private static RemindersPageViewModel ViewModelOf(RemindersPage page) => (RemindersPageViewModel)page.BindingContext;

        /// <summary>
        /// Fields are told apart by their placeholder text, and buttons by their caption.
        /// </summary>
        private static Entry EntryOf(AddReminderPage page, string placeholder) => Find<Entry>(page, entry => entry.Placeholder == placeholder);

        private static Button ButtonOf(Page page, string text) => Find<Button>(page, button => button.Text == text);

        private AddReminderPage OpenAddPage(RemindersPage reminders)
        {
            ButtonOf(reminders, "Add Reminder").SendClicked();
            return WaitFor<AddReminderPage>();
        }

        /// <summary>
        /// Fills the add page, saves and waits for the list and the toast.
        /// </summary>
        private Reminder AddReminder(RemindersPage reminders, string name, string hour, string minute)
        {
            var add = OpenAddPage(reminders);
            EntryOf(add, "Medicine name").Text = name;
            EntryOf(add, "Hours").Text = hour;
            EntryOf(add, "Minutes").Text = minute;
            // Counts the toasts before saving, so the wait below needs a new one rather than one
            // left from an earlier save.
            var toasts = Phone.Toasts.Count;
            ButtonOf(add, "SAVE").SendClicked();
            // Waits for three things: the add page has closed, a toast has appeared, and the list
            // shows the new reminder.
            Phone.RunUntil(() => Screen == reminders && Phone.Toasts.Count > toasts && ViewModelOf(reminders).Reminders.Any(r => r.Description == name));
            return ViewModelOf(reminders).Reminders.Single(r => r.Description == name);
        }

        /// <summary>
        /// Gives null when no alarm has that request code, and throws if two share it.
        /// </summary>
        private static Alarm AlarmOf(Reminder reminder) => Phone.Alarms.SingleOrDefault(alarm => alarm.Operation.RequestCode == reminder.Id);

        private static Switch SwitchOf(RemindersPage reminders, Reminder reminder)
        {
            var list = Find<ListView>(reminders);
            // The switch lives in the templated cell at the reminder's index in the view model's
            // list, so the two lists must stay in the same order.
            return Find<Switch>(list.TemplatedItems[ViewModelOf(reminders).Reminders.IndexOf(reminder)]);
        }

        [Fact]
        public void RemindersAreListedAgainAndSwitchedOnAndOff()
        {
            // An empty minutes field is saved as zero, which is why the time reads 8h 0m and the
            // edit page shows 0.
            AddReminder(OpenReminders(), "Metformin", "8", "");

            Phone.Start(DataDirectory);
            var reminders = OpenReminders();
            Phone.RunUntil(() => ViewModelOf(reminders).Reminders.Any());
            var metformin = ViewModelOf(reminders).Reminders.Single();
            Assert.Equal("8h 0m", metformin.Time);

            // Switching off cancels the alarm, and switching on schedules it again with the
            // eight-hour interval.
            SwitchOf(reminders, metformin).IsToggled = false;
            Phone.RunUntil(() => AlarmOf(metformin) == null);
            SwitchOf(reminders, metformin).IsToggled = true;
            Phone.RunUntil(() => AlarmOf(metformin) != null);
            Assert.Equal(TimeSpan.FromHours(8), AlarmOf(metformin).Interval);

            TapRow(Find<ListView>(reminders), metformin);
            var edit = WaitFor<AddReminderPage>();
            Assert.Equal(new[] { "Metformin", "8", "0" }, new[] { "Medicine name", "Hours", "Minutes" }.Select(p => EntryOf(edit, p).Text));
        }

        [Fact]
        public void SavingUpdatingAndDeletingAReminderScheduleItsAlarm()
        {
            var reminders = OpenReminders();
            var reminder = AddReminder(reminders, "Lisinopril", "0", "1");

            var alarm = AlarmOf(reminder);
            // The first alarm fires one minute after creation, compared at minute precision: 0
            // hours and 1 minute.
            Assert.Equal(reminder.CreatedTime.AddMinutes(1).ToString("HH:mm"), alarm.TriggerAt.ToString("HH:mm"));
            Assert.Equal("Reminder successfully created", Phone.Toasts.Last().Text);

            TapRow(Find<ListView>(reminders), reminder);
            var edit = WaitFor<AddReminderPage>();
            EntryOf(edit, "Hours").Text = "12";
            ButtonOf(edit, "SAVE").SendClicked();
            Phone.RunUntil(() => Phone.Toasts.Last().Text == "Reminder successfully updated" && ViewModelOf(reminders).Reminders.Any());
            // Changing only the hours to 12 keeps the minute, so the interval becomes 12 × 60 + 1
            // = 721 minutes.
            Assert.Equal(TimeSpan.FromMinutes(12 * 60 + 1), AlarmOf(reminder).Interval);

            TapRow(Find<ListView>(reminders), ViewModelOf(reminders).Reminders.Single());
            // The icon label on the edit page deletes the reminder, which removes its alarm and
            // returns to the emptied list.
            Tap(Find<Plugin.Iconize.IconLabel>(WaitFor<AddReminderPage>()));
            Phone.RunUntil(() => Phone.Toasts.Last().Text == "Reminder successfully deleted" && Screen == reminders);
            Assert.Null(AlarmOf(reminder));
            Assert.Empty(ViewModelOf(reminders).Reminders);
        }

        [Fact]
        public void TheAddPageChecksItsFields()
        {
            var reminders = OpenReminders();
            var add = OpenAddPage(reminders);
            var save = ButtonOf(add, "SAVE");

            EntryOf(add, "Medicine name").Text = "Ibuprofen";
            // SAVE stays disabled while the hours and minutes are blank, but out-of-range values
            // enable it; the range check only happens on save, in one Warning alert listing both
            // errors.
            Assert.False(save.IsEnabled);
            EntryOf(add, "Hours").Text = "25";
            EntryOf(add, "Minutes").Text = "61";
            Assert.True(save.IsEnabled);
            save.SendClicked();
            Phone.RunUntil(() => Phone.Alerts.Any());
            Assert.Equal("Warning", Phone.Alerts.Single().Title);
            Assert.Contains("The hour must be between 0 and 24", Phone.Alerts.Single().Message);
            Assert.Contains("The minutes must be between 0 and 60", Phone.Alerts.Single().Message);

            // Cancelling stores nothing and schedules no alarm.
            ButtonOf(add, "CANCEL").SendClicked();
            Phone.RunUntil(() => Screen == reminders);
            Assert.Empty(ViewModelOf(reminders).Reminders);
            Assert.Empty(Phone.Alarms);
        }

        [Fact]
        public void ADueAlarmPostsTheMedicineTimeNotificationEveryInterval()
        {
            AddReminder(OpenReminders(), "Sertraline", "0", "1");

            // With a one-minute interval, each one-minute step fires the alarm once, so two steps
            // post two notifications.
            Phone.AdvanceClock(TimeSpan.FromMinutes(1));
            Phone.AdvanceClock(TimeSpan.FromMinutes(1));

            Assert.Equal(2, Phone.Notifications.Count);
            Assert.All(Phone.Notifications, notification =>
            {
                Assert.Equal("Medicine Time", notification.Title);
                Assert.Equal("It's time to take the medicine: Sertraline", notification.Text);
                Assert.Equal(Droid.Resource.Mipmap.icon, notification.SmallIcon);
            });
        }

        [Fact]
        public void AfterARebootTheActivatedRemindersAreScheduledAgain()
        {
            var reminders = OpenReminders();
            AddReminder(reminders, "Amlodipine", "6", "0");
            var off = AddReminder(reminders, "Losartan", "12", "0");
            SwitchOf(reminders, off).IsToggled = false;
            Phone.RunUntil(() => AlarmOf(off) == null);

            // After a reboot only the switched-on reminder is scheduled again, as the toast's
            // count and the single six-hour alarm show.
            Phone.Reboot();

            Assert.Equal("1 alarm(s) set", Phone.Toasts.Last().Text);
            Assert.Equal(TimeSpan.FromHours(6), Phone.Alarms.Single().Interval);
        }
    }
}
