/*
 * Turns time spans into short display strings and fills localized sentence templates with them.
 * FormatInterval and the seconds overload convert to a TimeSpan and call the single formatter that
 * chooses between minutes and hours. The timer and laundry methods compute the signed distance to
 * a due time, pick a "before" or "in" template by its sign, and pass on the absolute value.
 */
using System;
using Nortabex.Lang;
using Nortabex.Model;
using Nortabex.Model.Enums;

namespace Nortabex.Helper
{
    public class StringFormatter
    {
        public static string FormatInterval(double interval, bool inMinutes = false)
        {
            return FormatSeconds(interval, inMinutes);
        }

        public static string FormatSeconds(double interval, bool inMinutes = false)
        {
            return FormatSeconds(TimeSpan.FromSeconds(interval), inMinutes);
        }

        public static string FormatSeconds(TimeSpan tspn, bool inMinutes = false)
        {
            // Under an hour, or whenever inMinutes is set, only floored total minutes are shown:
            // 150 s gives "2 min", and with inMinutes set, 5400 s gives "90 min".
            if (inMinutes || Math.Abs(tspn.TotalMinutes) < 60)
            {
                return $"{Math.Floor(tspn.TotalMinutes)} min";
            }
            else
            {
                // Shows whole hours plus the minute component: 5400 s gives "1 h 30 min", and 7200
                // s gives "2 h" because Minutes is 0.
                var hours = Math.Floor(tspn.TotalHours);
                if (tspn.Minutes == 0)
                {
                    return $"{hours} h";
                }
                else
                {
                    return $"{hours} h {Math.Abs(tspn.Minutes)} min";
                }
            }
        }

        public static string FormatTimeToAction(Child child, DiaperTimer diaperTimer)
        {
            string actionString;
            // The due time is Created plus Periodicity seconds, and a negative diff means it has
            // passed. For example, a timer created at 10:00 with 3600 s, checked at 11:20, gives
            // -4800, which is shown as "1 h 20 min" with the "before" template.
            var diff = (diaperTimer.Created.AddSeconds(diaperTimer.Periodicity) - DateTime.Now).TotalSeconds;
            if (diff < 0)
            {
                if (diaperTimer.TimerType == TypeOfTimer.potty)
                {
                    actionString = Lang.Lang.pottyFormatTimeBefore;
                }
                else
                {
                    actionString = Lang.Lang.diaperFormatTimeBefore;
                }
                diff = Math.Abs(diff);
            } else
            {
                if (diaperTimer.TimerType == TypeOfTimer.potty)
                {
                    actionString = Lang.Lang.pottyFormatTimeIn;
                }
                else 
                {
                    actionString = Lang.Lang.diaperFormatTimeIn;
                }
            }
            // The template receives the child's name as {0} and the formatted interval as {1}.
            return string.Format(actionString, child.Name, FormatInterval(diff));
        }

        public static string FormatTimeToLaundry(DateTime created, double interval, DateTime now)
        {
            string actionString;
            // Same signed-difference scheme as FormatTimeToAction, but it uses the caller's now
            // and gives the template only the interval, as {0}.
            var diff = (created.AddSeconds(interval) - now).TotalSeconds;
            if (diff < 0)
            {
                actionString = Lang.Lang.laundryFormatTimeBefore;
                diff = Math.Abs(diff);
            }
            else
            {
                actionString = Lang.Lang.laundryFormatTimeIn;
            }
            return string.Format(actionString, FormatInterval(diff));
        }

        public static string FormatTimeStartedAt(DiaperTimer diaperTimer)
        {
            // Shows only the hours and minutes of the creation time, zero-padded in 24-hour form,
            // such as 07:05.
            return string.Format(Lang.Lang.startedAt, diaperTimer.Created.TimeOfDay.ToString(@"hh\:mm"));
        }
    }
}
