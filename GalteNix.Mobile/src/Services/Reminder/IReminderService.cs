namespace GalteNix.Mobile.Services.Reminder
{
    /// <summary>
    /// Schedules a reminder's repeating alarm on the phone, under the reminder's id.
    /// </summary>
    public interface IReminderService
    {
        void AddReminder(string title, string message, Models.Reminders.Reminder reminder);

        void CancelReminder(int reminderId);
    }
}
