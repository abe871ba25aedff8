/*
 * Stores a child's profile as a SQLite row with an auto-incremented key, holding diaper type and
 * day, night and potty interval values.
 */
using Nortabex.Model.Enums;
using SQLite;
using System;

namespace Nortabex.Model
{
    public class Child
    {
        public Child()
        {
            // Starts as an empty string so new instances never carry a null image path.
            PathToImage = "";
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public DateTime Birthdate { get; set; }
        public double Weight { get; set; }
        public TypeOfDiaper DiaperType { get; set; }

        public double DayInterval { get; set; }
        public double NightInterval { get; set; }
        public double PottyInterval { get; set; }

        public string PathToImage { get; set; }
    }
}
