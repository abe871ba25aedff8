/*
 * Rounds a time up to a whole span and finds the first day of a week.
 */
using System;

namespace Nortabex.XAML.Stats
{
    public static class DateTimeExtensions
    {
        public static DateTime RoundUp(DateTime dt, TimeSpan d)
        {
            return new DateTime((dt.Ticks + d.Ticks - 1) / d.Ticks * d.Ticks, dt.Kind);
        }

        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // Example: Sunday with a Monday start gives (7 + 0 - 1) % 7 = 6 days back; the added 7
            // keeps the value from going negative.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.Date.AddDays(-diff);
        }
    }
}
