/*
 * Represents one timer for a child, stored as a SQLite row. Its estimated completion is Created
 * plus Periodicity in seconds. Both save methods recompute that value before persisting. SaveTimer
 * also reschedules notifications afterwards, while SaveTimerNoReschedule only writes the row.
 */
using Nortabex.Model.Enums;
using Nortabex.Model.Notifications;
using SQLite;
using System;
using System.Threading.Tasks;

namespace Nortabex.Model
{
    public class DiaperTimer
    {
        public DiaperTimer() { }

        public DiaperTimer(int childId, TypeOfTimer typeOfTimer, DateTime created, double periodicity, TypeOfDiaper diaperType)
        {
            ChildId = childId;
            TimerType = typeOfTimer;
            Created = created;
            Periodicity = periodicity;
            DiaperType = diaperType;
            // Periodicity is in seconds, so creating at 10:00 with 7200 gives 12:00.
            EstimatedTimeOfCompletion = created.AddSeconds(Periodicity);
            WasDelayed = false;
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int ChildId { get; set; }
        public TypeOfTimer TimerType { get; set; }
        public DateTime Created { get; set; }
        public DateTime Done { get; set; }
        public DateTime EstimatedTimeOfCompletion { get; set; }
        public double Periodicity { get; set; }
        public TypeOfDiaper DiaperType { get; set; }
        public bool WasDelayed { get; set; }

        public async Task SaveTimer()
        {
            // Recomputed so changes made to Created or Periodicity after construction are
            // reflected in the stored row.
            EstimatedTimeOfCompletion = Created.AddSeconds(Periodicity);
            await DatabaseService.DiaperTimersDatabase.SaveDiaperTimerAsync(this);
            // Awaited after the save, so rescheduling starts only once this timer has been
            // written.
            await NotificationService.RescheduleNotifications();
        }

        public async Task SaveTimerNoReschedule()
        {
            EstimatedTimeOfCompletion = Created.AddSeconds(Periodicity);
            await DatabaseService.DiaperTimersDatabase.SaveDiaperTimerAsync(this);
        }
    }
}
