/*
 * Reads and writes the Reminders table through the async connection shared by SyvoNixDatabase.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalteNix.Mobile.Models.Reminders;
using SQLite;

namespace GalteNix.Mobile.Repository.Reminders
{
    public class ReminderRepository : IReminderRepository
    {
        private readonly SQLiteAsyncConnection _connection;

        public ReminderRepository(SyvoNixDatabase database)
        {
            _connection = database.Connection;
        }

        /// <summary>
        /// Runs on the underlying synchronous connection, so it blocks the calling thread until the
        /// rows are read.
        /// </summary>
        public List<Reminder> GetItems() => _connection.GetConnection().Table<Reminder>().ToList();

        public Task<List<Reminder>> GetItemsAsync() => _connection.Table<Reminder>().ToListAsync();

        /// <summary>
        /// A new reminder has Id 0, so it is inserted and sqlite-net writes the AutoIncrement id
        /// back onto it; any positive id is updated.
        /// </summary>
        public Task<int> SaveItemAsync(Reminder reminder) =>
            reminder.Id > 0 ? _connection.UpdateAsync(reminder) : _connection.InsertAsync(reminder);

        public Task<int> DeleteItemAsync(int id) => _connection.DeleteAsync<Reminder>(id);
    }
}
