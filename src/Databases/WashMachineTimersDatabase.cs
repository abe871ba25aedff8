/*
 * Persists WashMachineTimer rows in SQLite. As with diaper timers, a timer is running while Done
 * equals DateTime.MinValue. Callers can fetch the running timer, all timers, or running timers
 * whose estimated completion still lies ahead. A save inserts when the ID is 0 and updates
 * otherwise, and it raises no event.
 */
using System.Threading.Tasks;
using SQLite;
using System.Collections.Generic;
using Nortabex.Model;
using System.Linq;
using Nortabex.Model.Notifications;
using System;
using Nortabex.Model.Enums;

namespace Nortabex.Databases
{
    public class WashMachineTimersDatabase
    {
        readonly SQLiteAsyncConnection _washMachineTimersDatabase;

        public WashMachineTimersDatabase(string dbPath)
        {
            // The second argument, true, stores DateTime values as ticks; Wait() ensures the table
            // exists before the constructor returns.
            _washMachineTimersDatabase = new SQLiteAsyncConnection(dbPath, true);
            _washMachineTimersDatabase.CreateTableAsync<WashMachineTimer>().Wait();
        }

        public AsyncTableQuery<WashMachineTimer> GetWashMachineTimers()
        {
            return _washMachineTimersDatabase.Table<WashMachineTimer>();
        }


        public Task<int> SaveWashMachineTimerAsync(WashMachineTimer washMachineTimer)
        {
            // An ID of 0 means the timer has never been stored, so it is inserted; any other ID
            // updates the existing row.
            if (washMachineTimer.ID != 0)
            {
                return _washMachineTimersDatabase.UpdateAsync(washMachineTimer);
            }
            else
            {
                return _washMachineTimersDatabase.InsertAsync(washMachineTimer);
            }
        }

        public Task<WashMachineTimer> GetWashMachineTimerAsync(int id)
        {
            return _washMachineTimersDatabase.Table<WashMachineTimer>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }

        public Task<WashMachineTimer> GetActiveWashMachineTimerAsync()
        {
            // Returns one timer whose Done is unset, or null when no timer is running; if several
            // are running, only one of them is returned.
            return _washMachineTimersDatabase.Table<WashMachineTimer>().Where(i => i.Done == DateTime.MinValue).FirstOrDefaultAsync();
        }

        public Task<int> DeleteWashMachineTimerAsync(WashMachineTimer washMachineTimer)
        {
            return _washMachineTimersDatabase.DeleteAsync(washMachineTimer);
        }

        public Task<List<WashMachineTimer>> GetWashMachinesAsync()
        {
            return _washMachineTimersDatabase.Table<WashMachineTimer>().ToListAsync();
        }

        public Task<List<WashMachineTimer>> GetWashMachineTimersToBeNotifiedAsync()
        {
            // Filters to running timers whose EstimatedTimeOfCompletion is later than the current
            // time, so overdue timers are excluded even while they are still open.
            return _washMachineTimersDatabase.Table<WashMachineTimer>().Where(i => i.EstimatedTimeOfCompletion > DateTime.Now
            && i.Done == DateTime.MinValue).ToListAsync();

        }

    }
}
