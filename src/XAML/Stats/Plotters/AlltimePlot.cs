/*
 * Builds a line chart of how many finished diaper timers fall in each week across the whole
 * history. GetLinePlot runs the query through GetData, which filters by child and groups by week,
 * then hands the ordered (week, count) pairs to LineModelFromData, which plots them on a date axis
 * against a count axis. A childId of -1 skips the child filter and counts timers of every child.
 */
using System.Collections.Generic;
using System.Linq;
using Nortabex.Model;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;

namespace Nortabex.XAML.Stats.Plotters
{
    public static class AlltimePlot
    {
        /// <summary>
        /// The database query runs on the calling thread before this returns, so the view is built
        /// with its data already in place.
        /// </summary>
        public static PlotView GetLinePlot(string title, int childId)
        {
            return new PlotView
            {
                Model = LineModelFromData(GetData(childId), title),
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
            };
        }

        private static List<(System.DateTime, int)> GetData(int childId)
        {
            // Both branches leave out timers whose Done is still DateTime.MinValue, so only
            // finished changes are counted.
            var query = childId == -1 ? DatabaseService.DiaperTimersDatabase.GetSynchronousConnection().Where(timer => timer.Done != System.DateTime.MinValue):
                DatabaseService.DiaperTimersDatabase.GetSynchronousConnection().Where(timer =>
                                                                                          timer.ChildId == childId &&
                                                                                          timer.Done !=
                                                                                          System.DateTime.MinValue);

            // Each timer is keyed by what StartOfWeek(Monday) returns for its Done time, and each
            // group yields that key with the number of timer IDs in it. Sorting by the key puts
            // the weeks in time order for the line.
            return query.GroupBy(
                            timer => timer.Done.StartOfWeek(System.DayOfWeek.Monday),
                            timer => timer.ID,
                            (time, timers) => (time, timers.Count()))
                        .OrderBy(item => item.Item1)
                .ToList();
        }

        private static PlotModel LineModelFromData(IReadOnlyCollection<(System.DateTime, int)> data, string title)
        {
            var plotModel = new PlotModel(); 
            if (title != null) plotModel.Title = title;
            plotModel.Series.Add(new LineSeries
            {
                ItemsSource = data
                              .Select(item => new DataPoint(DateTimeAxis.ToDouble(item.Item1), item.Item2))
                              .ToList(),
                Background = OxyColors.Transparent,
                RenderInLegend = false,
                MarkerType = MarkerType.None,
                Color = OxyColor.Parse(Constants.TurquoiseNortabex.ToHex())
            });
            
            plotModel.PlotAreaBorderColor = OxyColors.Transparent;
            plotModel.Axes.Add(new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                StringFormat = "MMM",
                IsAxisVisible = true,
                AxislineColor = OxyColors.Transparent,
                TicklineColor = OxyColors.Transparent
            });
            plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum = data.DefaultIfEmpty((System.DateTime.Now, 20)).Max(tuple => tuple.Item2) * 1.2,
                IsAxisVisible = true
            });
            return plotModel;
        }
    }
}
