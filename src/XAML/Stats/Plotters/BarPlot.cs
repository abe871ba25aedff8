/*
 * Turns diaper timer counts into column charts. Each of the three async data methods builds
 * (label, count) pairs with the newest bucket first, then reverses the list so the oldest comes
 * first. GetBarPlot passes such a list to BarModelFromData, which draws one column per pair and
 * puts the labels on a category axis. GetData cuts a span into fixed hour windows, while
 * GetMonthlyData and GetYearlyData step back by calendar months and years, and a childId of -1
 * counts every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nortabex.Model;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using SQLite;

namespace Nortabex.XAML.Stats.Plotters
{
    public class BarPlot
    {
        public static PlotView GetBarPlot(string title, List<Tuple<string, int>> dataSource)
        {
            return new PlotView
            {
                Model = BarModelFromData(dataSource, title),
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
            };
        }
        
        /// <summary>
        /// Splits the beginOffset hours before upperBound into windows of interval hours and runs
        /// one count query per window. With upperBound U, beginOffset 24 and interval 6, the
        /// windows are (U-6h, U] down to (U-24h, U-18h]. The loop then stops because currentLower
        /// has dropped below U-24h. If beginOffset is not a multiple of interval, the oldest
        /// leftover hours get no window, and interval must be positive for the loop to end.
        /// </summary>
        public static async Task<List<Tuple<string, int>>> GetData(AsyncTableQuery<DiaperTimer> db, DateTime upperBound, int beginOffset,
                                                              int interval,
                                                              Func<DateTime, DateTime, string> labelFromDateFormatter, int childId)
        {
            var upper = upperBound;
            var lower = upper.AddHours(-beginOffset);

            // Prefilters to timers done at or after the start of the span, so each per-window
            // count only narrows this query.
            var diperChanges = childId == -1 ? db.Where(timer => timer.Done >= lower) :db.Where(timer => timer.ChildId == childId && timer.Done >= lower);

            var currentUpper = upper;
            var currentLower = upper.AddHours(-interval);

            var data = new List<Tuple<string, int>>();
            while (currentLower >= lower)
            {
                // Windows are open at the bottom and closed at the top, so a timer done exactly on
                // a boundary is counted once, in the window that boundary closes.
                var count = await diperChanges.CountAsync(timer => timer.Done > currentLower && timer.Done <= currentUpper);
                data.Add(Tuple.Create(labelFromDateFormatter.Invoke(currentLower, currentUpper), count));
                currentUpper = currentUpper.AddHours(-interval);
                currentLower = currentLower.AddHours(-interval);
            }

            data.Reverse();
            
            return data;
        }
        
        public static async Task<List<Tuple<string, int>>> GetMonthlyData(AsyncTableQuery<DiaperTimer> db, int monthCount, int childId = -1)
        {
            var todayYear = System.DateTime.Now;
            // Starts at the first day of the current month and steps back one month per pass.
            // After the reverse, monthCount 3 yields the month two back, last month and this
            // month, each labelled with its full month name.
            var iter = new System.DateTime(todayYear.Year, todayYear.Month, 1);

            var data = new List<Tuple<string, int>>();
            for (var i = 0; i < monthCount; i++)
            {
                var firstDayOfMonth = new System.DateTime(iter.Year, iter.Month, 1);
                var lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddTicks(-1);
                var count = await db.CountAsync(timer =>
                                                    timer.Done > firstDayOfMonth &&
                                                    timer.Done < lastDayOfMonth && (childId == -1 || childId == timer.ChildId));
                
                data.Add(Tuple.Create($"{iter:MMMM}", count));
                iter = iter.AddMonths(-1);
            }

            data.Reverse();

            return data;
        }

        public static async Task<List<Tuple<string, int>>> GetYearlyData(AsyncTableQuery<DiaperTimer> db, int yearCount, int childId = -1)
        {
            var todayYear = System.DateTime.Now;
            var iter = new System.DateTime(todayYear.Year, 1, 1);

            var data = new List<Tuple<string, int>>();
            for (var i = 0; i < yearCount; i++)
            {
                var firstDayOfYear = new System.DateTime(iter.Year, 1, 1);
                // This mirrors GetMonthlyData by calendar year, but here both bounds are inclusive
                // and the year's last tick is the upper bound.
                var lastDayOfYear = firstDayOfYear.AddYears(1).AddTicks(-1);
                var count = await db.CountAsync(timer =>
                                                    timer.Done >= firstDayOfYear &&
                                                    timer.Done <= lastDayOfYear && (childId == -1 || childId == timer.ChildId));
                
                data.Add(Tuple.Create($"{iter:yyyy}", count));
                iter = iter.AddYears(-1);
            }

            data.Reverse();

            return data;
        }
        
        private static PlotModel BarModelFromData(IReadOnlyCollection<Tuple<string, int>> data, string title)
        {
            var plotModel = new PlotModel(); 
            if (title != null) plotModel.Title = title;
            plotModel.Series.Add(new ColumnSeries
            {
                ItemsSource = data
                              .Select(item => new ColumnItem(item.Item2, -1))
                              .ToList(),
                LabelFormatString = "{0}",
                Background = OxyColors.Transparent,
                FillColor = OxyColor.Parse(Constants.TurquoiseNortabex.ToHex()),
                StrokeColor = OxyColors.Transparent,
                ColumnWidth = 1,
                RenderInLegend = false
            });
            
            plotModel.PlotAreaBorderColor = OxyColors.Transparent;
            plotModel.Axes.Add(new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                ItemsSource = data.Select(item => item.Item1).ToList(),
                IsAxisVisible = true,
                Angle = -30,
                AxislineColor = OxyColors.Transparent,
                TicklineColor = OxyColors.Transparent,
                StartPosition = 0.05,
            });

            var maximum = data.Max(tuple => tuple.Item2) * 1.0;        
            
            // The gridline step is a third of the tallest column, rounded, and never below 1. A
            // peak of 10 gives a step of 3 and an axis top of 13, while a peak of 1 rounds to 0
            // and is raised to 1.
            var majorStep = Math.Round(maximum / 3);
            plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum =  maximum * 1.3,
                MajorStep = Math.Abs(majorStep) < 1 ? 1 : majorStep,
                MajorGridlineColor = OxyColor.FromArgb(200, 191, 191, 191),
                MajorGridlineStyle = LineStyle.Automatic
            });
            return plotModel;
        }
    }
}
