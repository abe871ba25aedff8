/*
 * Holds one notification's arrival time as a SQLite row with an auto-incremented key.
 */
using SQLite;
using System;

namespace Nortabex.Model.Notifications
{
    public class Notification
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public DateTime ArriveTime { get; set; }

        /// <summary>
        /// Lets SQLite create instances when reading rows.
        /// </summary>
        public Notification() { }

        public Notification(DateTime arriveTime)
        {
            ArriveTime = arriveTime;
        }
    }
}
