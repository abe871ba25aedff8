/*
 * Saves two sample children with the base intervals, each with fourteen past days of four
 * completed day timers.
 */
using System;
using System.Threading.Tasks;
using Nortabex.Model;
using Nortabex.Model.Enums;

namespace Nortabex.Helper
{
    public static class DataGenerator
    {
        public static async Task GenerateSampleData()
        {
            var children = new[]
            {
                new Child { Name = "Anna", Birthdate = DateTime.Today.AddMonths(-14), DiaperType = TypeOfDiaper.cloth },
                new Child { Name = "Tom", Birthdate = DateTime.Today.AddMonths(-30), DiaperType = TypeOfDiaper.disposable }
            };

            foreach (var child in children)
            {
                child.DayInterval = Constants.BaseDayInterval;
                child.NightInterval = Constants.BaseNightInterval;
                child.PottyInterval = Constants.BasePottyInterval;
                // The child is saved before its timers are built from child.ID.
                await DatabaseService.ChildrenDatabase.SaveChildAsync(child);

                for (int day = 1; day <= 14; day++)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // The timers start at 08:00, 11:00, 14:00 and 17:00 on each of the 14 days
                        // before today.
                        var created = DateTime.Today.AddDays(-day).AddHours(8 + 3 * i);
                        var timer = new DiaperTimer(child.ID, TypeOfTimer.day, created, child.DayInterval, child.DiaperType);
                        // Done is one DayInterval in seconds after the start, shifted by -15, -5,
                        // 5 or 15 minutes. For example, day 1 with i 2 gives (3 % 4) * 10 - 15 =
                        // 15 minutes late.
                        timer.Done = created.AddSeconds(child.DayInterval).AddMinutes((day + i) % 4 * 10 - 15);
                        await DatabaseService.DiaperTimersDatabase.SaveDiaperTimerAsync(timer);
                    }
                }
            }
        }
    }
}
