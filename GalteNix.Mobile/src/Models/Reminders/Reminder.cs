using System;
using SQLite;

namespace GalteNix.Mobile.Models.Reminders
{
    /// <summary>
    /// A medicine reminder repeating every <see cref="Hour"/> hours and <see cref="Minute"/>
    /// minutes from <see cref="CreatedTime"/>.
    /// </summary>
    [Table("Reminders")]
    public class Reminder
    {
        public Reminder()
        {
        }

        public Reminder(string description, int hour, int minute)
        {
            Description = description;
            Hour = hour;
            Minute = minute;
            Activated = true;
            CreatedTime = DateTime.Now;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Description { get; set; }
        public int Hour { get; set; }
        public int Minute { get; set; }
        public bool Activated { get; set; }
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// The interval as the list shows it, e.g. "6h 30m".
        /// </summary>
        [Ignore]
        public string Time => $"{Hour}h {Minute}m";
    }
}
