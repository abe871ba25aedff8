/*
 * Keeps DiaperTimer rows in SQLite and answers queries about them. A timer counts as open while
 * its Done field still holds DateTime.MinValue, and closing it means setting Done to a real time;
 * most queries filter on that rule. Every save, whether insert or update, raises DiaperTimerSaved
 * after the write completes, so listeners can refresh. Results come back as async lists, single
 * rows or counts, or as query objects that are still open, including one built on the synchronous
 * connection underneath.
 */
using System.Threading.Tasks;
using SQLite;
using System.Collections.Generic;
using Nortabex.Model;
using System.Linq;
using Nortabex.Model.Enums;
using System;

namespace Nortabex.Databases
{
    public class DiaperTimersDatabase
    {
        /// <summary>
        /// Raised from the save task's continuation, so handlers can run off the thread that called
        /// SaveDiaperTimerAsync.
        /// </summary>
        public event EventHandler DiaperTimerSaved;
        readonly SQLiteAsyncConnection _diaperTimersDatabase;

        public DiaperTimersDatabase(string dbPath)
        {
            _diaperTimersDatabase = new SQLiteAsyncConnection(dbPath, true);
            _diaperTimersDatabase.CreateTableAsync<DiaperTimer>().Wait();
        }

        public Task<int> SaveDiaperTimerAsync(DiaperTimer diaperTimer)
        {
            if (diaperTimer.ID != 0)
            {
                // The event is raised before task.Result is read, so a failed write still raises
                // it, and then Result rethrows the failure as an AggregateException.
                return _diaperTimersDatabase.UpdateAsync(diaperTimer).ContinueWith(task =>
                {
                    DiaperTimerSaved?.Invoke(this, EventArgs.Empty);
                    return task.Result;
                });
            }
            else
            {
                return _diaperTimersDatabase.InsertAsync(diaperTimer).ContinueWith(task =>
                {
                    DiaperTimerSaved?.Invoke(this, EventArgs.Empty);
                    return task.Result;
                });
            }
        }

        public AsyncTableQuery<DiaperTimer> GetDiaperTimers()
        {
            return _diaperTimersDatabase.Table<DiaperTimer>();
        }


        public TableQuery<DiaperTimer> GetSynchronousConnection()
        {
            // GetConnection exposes the underlying synchronous connection, so this query runs and
            // blocks on the caller's thread.
            return _diaperTimersDatabase.GetConnection().Table<DiaperTimer>();
        }

        public Task<DiaperTimer> GetDiaperTimerAsync(int id)
        {
            return _diaperTimersDatabase.Table<DiaperTimer>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }

        public Task<int> DeleteDiaperTimerAsync(DiaperTimer diaperTimer)
        {
            return _diaperTimersDatabase.DeleteAsync(diaperTimer);
        }

        public Task<List<DiaperTimer>> GetActiveDiaperTimersAsync(int childId)
        {
            // Returns the open timers of every type for one child, for example so they can be
            // closed when that child is deleted.
            return _diaperTimersDatabase.Table<DiaperTimer>().Where(i => i.ChildId == childId
            && i.Done == DateTime.MinValue).ToListAsync();
        }

        public Task<List<DiaperTimer>> GetActiveOnlyDiaperTimersAsync()
        {
            // Returns the open day and night timers of all children; potty timers are excluded
            // here and are fetched by GetOnlyUndonePottyTimerAsync.
            return _diaperTimersDatabase.Table<DiaperTimer>().Where(i => i.Done == DateTime.MinValue
            && (i.TimerType == TypeOfTimer.day || i.TimerType == TypeOfTimer.night)).ToListAsync();
        }

        public Task<DiaperTimer> GetActiveDiaperTimerByTimerTypeAsync(int childId, TypeOfTimer typeOfTimer)
        {
            // Returns null when the child has no open timer of the given type.
            return _diaperTimersDatabase.Table<DiaperTimer>().Where(i => i.ChildId == childId
            && i.Done == DateTime.MinValue && i.TimerType == typeOfTimer).FirstOrDefaultAsync();
        }

        public Task<List<DiaperTimer>> GetOnlyUndonePottyTimerAsync()
        {
            return _diaperTimersDatabase.Table<DiaperTimer>().Where(i => i.TimerType == TypeOfTimer.potty && i.Done == DateTime.MinValue).ToListAsync();
        }

        public Task<List<DiaperTimer>> GetDiaperTimersToBeNotifiedAsync()
        {
            // Returns only open timers whose estimated completion still lies ahead of the current
            // time: a timer due at 14:30 is included at 14:00 but not at 14:31.
            return _diaperTimersDatabase.Table<DiaperTimer>().Where(i => i.EstimatedTimeOfCompletion > DateTime.Now
            && i.Done == DateTime.MinValue).ToListAsync();

        }

        public Task<int> GetDoneDipersCount(int? childId = null)
        {
            // Counts closed timers, those whose Done differs from DateTime.MinValue; a null
            // childId counts them across all children.
            if (childId != null)
            {
                return _diaperTimersDatabase.Table<DiaperTimer>().Where(timer => timer.Done != DateTime.MinValue && timer.ChildId == childId).CountAsync();
            }
            else
            {
                return _diaperTimersDatabase.Table<DiaperTimer>().Where(timer => timer.Done != DateTime.MinValue).CountAsync();
            }
        }

    }
}
