using System.Collections.Generic;
using System.Threading.Tasks;
using GalteNix.Mobile.Models.Reminders;

namespace GalteNix.Mobile.Repository.Reminders
{
    public interface IReminderRepository
    {
        List<Reminder> GetItems();

        Task<List<Reminder>> GetItemsAsync();

        /// <summary>
        /// Inserts a reminder without an id, which then gets one, and updates one that has an id.
        /// </summary>
        Task<int> SaveItemAsync(Reminder reminder);

        Task<int> DeleteItemAsync(int id);
    }
}
