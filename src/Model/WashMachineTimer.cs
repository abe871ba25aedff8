/*
 * A wash machine timer stored through SQLite with an auto-increment ID.
 */
using SQLite;
using System;

namespace Nortabex.Model
{
    public class WashMachineTimer
    {
        public WashMachineTimer() { }

        public WashMachineTimer(DateTime created, double periodicity)
        {
            Created = created;
            Periodicity = periodicity;
            // Completion is the creation time plus Periodicity seconds, so 86400 gives the same
            // time on the next day.
            EstimatedTimeOfCompletion = created.AddSeconds(periodicity);
            Done = DateTime.MinValue;
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public DateTime Created { get; set; }
        public DateTime Done { get; set; }
        public DateTime EstimatedTimeOfCompletion { get; set; }
        public double Periodicity { get; set; }
    }
}
