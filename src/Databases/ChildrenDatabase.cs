/*
 * Stores Child rows in a SQLite table through one async connection and creates that table when
 * constructed. A save updates a row with a nonzero ID and inserts any other. Deleting a child
 * first closes each of its open diaper timers, rescheduling notifications after each one, and only
 * then removes the child's row.
 */
using System.Threading.Tasks;
using SQLite;
using System.Collections.Generic;
using Nortabex.Model;
using System.Linq;
using Nortabex.Model.Notifications;

namespace Nortabex.Databases
{
    public class ChildrenDatabase
    {
        readonly SQLiteAsyncConnection _childrenDatabase;

        public ChildrenDatabase(string dbPath)
        {
            // The second argument, true, makes sqlite-net store DateTime values as ticks.
            _childrenDatabase = new SQLiteAsyncConnection(dbPath, true);
            // Wait() blocks the constructor until the table exists, so a query run right after
            // construction finds the table.
            _childrenDatabase.CreateTableAsync<Child>().Wait();
        }

        public SQLiteAsyncConnection GetChildrenDatabase()
        {
            return _childrenDatabase;
        }

        public Task<int> SaveChildAsync(Child child)
        {
            // An ID of 0 is treated as never stored, so the row is inserted; any other ID updates
            // the existing row.
            if (child.ID != 0)
            {
                return _childrenDatabase.UpdateAsync(child);
            }
            else
            {
                return _childrenDatabase.InsertAsync(child);
            }
        }

        public Task<Child> GetChildAsync(int id)
        {
            // Returns null when no row has that ID.
            return _childrenDatabase.Table<Child>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }

        public async Task<int> DeleteChildAsync(Child child)
        {
            // Finish active timers of this child
            var activeTimers = await DatabaseService.DiaperTimersDatabase.GetActiveDiaperTimersAsync(child.ID);
            // Setting Done to the current time closes a timer, because open timers are those whose
            // Done still equals DateTime.MinValue; a child with no open timers skips the loop.
            foreach (var timer in activeTimers)
            {
                timer.Done = System.DateTime.Now;
                await DatabaseService.DiaperTimersDatabase.SaveDiaperTimerAsync(timer);
                // Notifications are rescheduled inside the loop, once for each closed timer, after
                // that timer has been saved.
                await NotificationService.RescheduleNotifications();
            }
            return await _childrenDatabase.DeleteAsync(child);
        }

        public Task<List<Child>> GetChildrenAsync()
        {
            return _childrenDatabase.Table<Child>().ToListAsync();
        }

        /// <summary>
        /// Returns an unexecuted query, so callers can add filters before it runs.
        /// </summary>
        public AsyncTableQuery<Child> GetChildrenDB()
        {
            return _childrenDatabase.Table<Child>();
        }
    }
}
