/*
 * Persists Notification records in SQLite using the same pattern as the other tables. The
 * constructor creates the table synchronously, an ID of 0 means insert and any other ID means
 * update, and a lookup by ID returns null when the row is absent. DeleteAllNotificationsAsync
 * loads every row and deletes the rows one by one.
 */
using System.Threading.Tasks;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Nortabex.Model.Notifications;

namespace Nortabex.Databases
{
    public class NotificationsDatabase
    {
        readonly SQLiteAsyncConnection _notificationsDatabase;

        public NotificationsDatabase(string dbPath)
        {
            _notificationsDatabase = new SQLiteAsyncConnection(dbPath, true);
            _notificationsDatabase.CreateTableAsync<Notification>().Wait();
        }


        public Task<int> SaveNotificationAsync(Notification notification)
        {
            // A nonzero ID updates the existing row; an ID of 0 inserts a new one.
            if (notification.ID != 0)
            {
                return _notificationsDatabase.UpdateAsync(notification);
            }
            else
            {
                return _notificationsDatabase.InsertAsync(notification);
            }
        }

        public Task<Notification> GetNotificationAsync(int id)
        {
            return _notificationsDatabase.Table<Notification>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }

        public Task<int> DeleteNotificationAsync(Notification notification)
        {
            return _notificationsDatabase.DeleteAsync(notification);
        }

        public async Task DeleteAllNotificationsAsync()
        {
            var notifications = await GetNotificationsAsync();
            // Each delete is awaited before the next one starts, and an empty table does nothing.
            // If a delete throws, the remaining rows stay in the table.
            foreach (var not in notifications)
            {
                await DeleteNotificationAsync(not);
            }
        }

        public Task<List<Notification>> GetNotificationsAsync()
        {
            return _notificationsDatabase.Table<Notification>().ToListAsync();
        }
    }
}
