/*
 * Builds a line chart of finished diaper timers per day over the last 31 days. GetLinePlot awaits
 * GetData, which counts each day with its own query and returns (label, index, count) triples.
 * LineModelFromData then plots count against index and shows the labels on a category axis. A
 * childId of -1 counts every child.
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
    public class MonthlyPlot
    {
        public static async Task<PlotView> GetLinePlot(string title, int childId)
        {
            return new PlotView
            {
                Model = LineModelFromData(await GetData(childId), title),
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
            };
        }

        private static async Task<List<(string, int, int)>> GetData(int childId)
        {
            // The span starts at midnight 30 days before today, and with i running from 0 to 30
            // inclusive it covers 31 days ending with today. Each day's window runs from one
            // midnight up to, but not including, the next.
            var lowerTimeBound = System.DateTime.Today.AddDays(-30);
            var diperChanges = childId == -1 ? DatabaseService.DiaperTimersDatabase.GetDiaperTimers().Where(timer => timer.Done >= lowerTimeBound):
                DatabaseService.DiaperTimersDatabase.GetDiaperTimers().Where(timer => timer.ChildId == childId && timer.Done >= lowerTimeBound);
                        
            var data = new List<(string, int, int)>();
            var upperTimeBound = lowerTimeBound.AddDays(1);
            for (var i = 0; i <= 30; i++)
            {
                var count = await diperChanges.CountAsync(timer => timer.Done >= lowerTimeBound && timer.Done < upperTimeBound);
                // The label uses day.month format, and i serves as the x value, so each point sits
                // on the category label at the same position.
                data.Add((lowerTimeBound.ToString("d.M"), i, count));
                lowerTimeBound = lowerTimeBound.AddDays(1);
                upperTimeBound = upperTimeBound.AddDays(1);
            }

            return data;
        }

        private static PlotModel LineModelFromData(IReadOnlyCollection<(string, int, int)> data, string title)
        {
            var plotModel = new PlotModel();
            if (title != null) plotModel.Title = title;
            plotModel.Series.Add(new LineSeries
            {
                ItemsSource = data
                              .Select(item => new DataPoint(item.Item2, item.Item3))
                              .ToList(),
                Background = OxyColors.Transparent,
                RenderInLegend = false,
                MarkerType = MarkerType.None,
                Color = OxyColor.Parse(Constants.TurquoiseNortabex.ToHex())
            });
            
            plotModel.PlotAreaBorderColor = OxyColors.Transparent;
            plotModel.Axes.Add(new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                ItemsSource = data.Select(item => item.Item1).ToList(),
                IsAxisVisible = true,
                AxislineColor = OxyColors.Transparent,
                TicklineColor = OxyColors.Transparent,
                MinorStep = 1,
                MajorStep = 5
            });
            plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                Maximum = data.Max(tuple => tuple.Item3) * 1.2,
                IsAxisVisible = true
            });
            return plotModel;
        }
    }
}
