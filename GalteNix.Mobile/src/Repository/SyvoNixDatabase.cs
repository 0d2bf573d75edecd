using System.IO;
using GalteNix.Mobile.Models.Reminders;
using SQLite;
using Xamarin.Essentials;

namespace GalteNix.Mobile.Repository
{
    /// <summary>
    /// The app's SQLite file in its data folder, with the reminders table created on first use.
    /// </summary>
    public class SyvoNixDatabase
    {
        public SyvoNixDatabase()
        {
            Connection = new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, "SyvoNix.db3"));
            Connection.GetConnection().CreateTable<Reminder>();
        }

        public SQLiteAsyncConnection Connection { get; }
    }
}
