/*
 * Shows diaper and washing-machine statistics for a chosen period and child: two counts, the
 * average day and night timer durations, and a plot. The constructor fills the child picker and
 * starts a first load. Each period-button click or picker change updates selectedPeriod or
 * selectedChildId and calls DisplayStats again, which reads both fields through getLowTimeBarrier
 * and GetDiaperPlot. A shared counter, statsLoad, lets only the newest load write its results, so
 * a slower, older load cannot overwrite newer figures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OxyPlot;
using OxyPlot.Series;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Nortabex.Model;
using Nortabex.Helper;
using Nortabex.XAML.Stats.Plotters;
using Nortabex.Model.Enums;
using Nortabex.XAML.Stats;
using Nortabex.Lang;
using OxyPlot.Xamarin.Forms;

namespace Nortabex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatsPageWithPlot : ContentPage
    {
        /// <summary>
        /// Read by getLowTimeBarrier and GetDiaperPlot on every load, and set here only from a
        /// period button's StyleId.
        /// </summary>
        private AvailablePeriods selectedPeriod { get; set; }
        public Button LastSelectedPeriodButton { get; set; }
        /// <summary>
        /// The value -1 means all children, matching the placeholder picker entry and the
        /// unfiltered branches in totalDiaperChange and calcPPI.
        /// </summary>
        private int selectedChildId { get; set; } = -1;
        /// <summary>
        /// Incremented at the start of each DisplayStats call, and compared against the number that
        /// call captured before its results are shown.
        /// </summary>
        private int statsLoad;
        /// <summary>
        /// Also works as the selection marker: a period button already painted this colour is
        /// treated as the active one, and clicks on it are ignored.
        /// </summary>
        private static readonly Xamarin.Forms.Color SelectedPeriodButtonColor = Constants.TurquoiseNortabex;

        public StatsPageWithPlot()
        {
            InitializeComponent();
            // Treating the default button as selected lets the first click on another period grey
            // it out.
            LastSelectedPeriodButton = DefaultPeriodButton;
            InitPickers();
            // InitPickers is not awaited, so this first load runs with the initial selectedChildId
            // of -1.
            DisplayStats();

            BindingContext = this;

            DefaultPeriodButton.BackgroundColor = SelectedPeriodButtonColor;
        }

        private async void InitPickers()
        {
            // The placeholder entry with ID -1 comes first, so selecting index 0 shows every
            // child's statistics.
            List<Child> kidList = new List<Child>
            {
                new Child{Name = Lang.Lang.allKidsPick, ID = -1}
            };

            kidList.AddRange((await DatabaseService.ChildrenDatabase.GetChildrenAsync()).ToList());

            // Picker properties are set on the main thread because the code after the await may
            // resume on another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                ChildPicker.ItemsSource = kidList;
                ChildPicker.SelectedItem = kidList[0];
                ChildPicker.ItemDisplayBinding =
                    new Binding("Name", stringFormat: null);
            });
        }

        /// <summary>
        /// Returns the earliest Done time counted by the totals and averages. For Month, a current
        /// day of the 15th gives the 1st at midnight. Week rounds now up to a whole day with
        /// RoundUp and steps back seven days. Any unlisted period falls back to the last 24 hours.
        /// </summary>
        private DateTime getLowTimeBarrier()
        {
            DateTime today = DateTime.Now;
            switch (this.selectedPeriod)
            {
                case AvailablePeriods.Day:
                    return new DateTime(today.Year, today.Month, today.Day); // midnight
                case AvailablePeriods.Week:
                    return DateTimeExtensions.RoundUp(today, TimeSpan.FromDays(1)).AddDays(-7);
                case AvailablePeriods.Month:
                    return new DateTime(today.Year, today.Month, 1);
                case AvailablePeriods.Year:
                    return new DateTime(today.Year, 1, 1);
                case AvailablePeriods.Alltime:
                    return DateTime.MinValue.AddMilliseconds(1);
                default:
                    return DateTime.Now.AddDays(-1);
            }
        }

        /// <summary>
        /// Returns the query task without awaiting it, so DisplayStats can run it alongside the
        /// other work.
        /// </summary>
        private Task<int> totalDiaperChange(DateTime lowBarrier, int childId)
        {
            if (childId == -1)
            {
                return DatabaseService.DiaperTimersDatabase.GetDiaperTimers().CountAsync(timer => timer.Done >= lowBarrier);
            }
            return DatabaseService.DiaperTimersDatabase.GetDiaperTimers().CountAsync(timer => timer.Done >= lowBarrier && timer.ChildId == childId);
        }

        /// <summary>
        /// Counts all washing-machine timers done since the bound, with no child filter.
        /// </summary>
        private Task<int> totalWashmachine(DateTime lowBarrier)
        {
            return DatabaseService.WashMachineTimersDatabase.GetWashMachineTimers().CountAsync(timer => timer.Done >= lowBarrier);
        }

        /// <summary>
        /// Averages Done minus Created in seconds over timers of the given type, for example 3600
        /// and 5400 giving 4500. This uses the synchronous connection, so it blocks the caller.
        /// When nothing matches, the single placeholder timer with Done equal to Created yields 0.
        /// </summary>
        private double calcPPI(TypeOfTimer timerType, DateTime lowBarrier, int childId)
        {
            if (childId == -1)
            {
                // .DefaultIfEmpty because calling .Average on an object with no available items breaks the app
                var dayTimersDone = DatabaseService.DiaperTimersDatabase.GetSynchronousConnection().Where(timer =>
                                                    timer.Done >= lowBarrier && timer.TimerType == timerType)
                                                    .DefaultIfEmpty(new DiaperTimer { Done = DateTime.MinValue,
                                                        Created = DateTime.MinValue });
                return dayTimersDone.Average(timer =>
                {
                    return timer.Done.Subtract(timer.Created).TotalSeconds;
                });
            }
            // This is the same calculation as above, restricted to one child.
            var timersDone = DatabaseService.DiaperTimersDatabase.GetSynchronousConnection().Where(timer =>
                                                timer.Done >= lowBarrier && timer.TimerType == timerType && timer.ChildId == childId)
                                                .DefaultIfEmpty(new DiaperTimer
                                                {
                                                    Done = DateTime.MinValue,
                                                    Created = DateTime.MinValue
                                                });
            return timersDone.Average(timer =>
            {
                return timer.Done.Subtract(timer.Created).TotalSeconds;
            });
        }

        private async void DisplayStats()
        {
            // Captures this load's number before anything can await.
            int load = ++statsLoad;
            // A spinner replaces the previous plot until the new results arrive.
            Device.BeginInvokeOnMainThread(() =>
            {
                PlotContainer.Children.Clear();
                PlotContainer.Children.Add(new ActivityIndicator() { IsRunning = true });
            });

            // Each query calls getLowTimeBarrier separately, so each reads DateTime.Now at a
            // slightly different moment.
            Task<int> totalDiaperChangeTask = totalDiaperChange(getLowTimeBarrier(), selectedChildId);
            Task<int> totalWashmachineTask = totalWashmachine(getLowTimeBarrier());
            // Both averages are computed synchronously here, between starting the async tasks and
            // awaiting them.
            double ppiDay = calcPPI(TypeOfTimer.day, getLowTimeBarrier(), selectedChildId);
            double ppiNight = calcPPI(TypeOfTimer.night, getLowTimeBarrier(), selectedChildId);
            Task<PlotView> plot = GetDiaperPlot();

            // All tasks are awaited first, so reading Result below does not block.
            await totalDiaperChangeTask;
            await totalWashmachineTask;
            await plot;

            Device.BeginInvokeOnMainThread(() =>
            {
                // A newer load has started since this one began, so its results are dropped.
                if (load != statsLoad)
                {
                    return;
                }

                DiaperChangeLabel.Text = $"{totalDiaperChangeTask.Result}";
                DiaperChangeLabel.IsVisible = true;

                WashmachineLabel.Text = $"{totalWashmachineTask.Result}";
                WashmachineLabel.IsVisible = true;

                PPIDailyLabel.Text = StringFormatter.FormatSeconds(ppiDay, false);
                PPIDailyLabel.IsVisible = true;

                PPINightlyLabel.Text = StringFormatter.FormatSeconds(ppiNight, false);
                PPINightlyLabel.IsVisible = true;

                // Clearing the container removes the spinner before the finished plot is added.
                PlotContainer.Children.Clear();
                PlotContainer.Children.Add(plot.Result);
            });
        }

        private void OnPeriodPickerButtonClicked(object sender, EventArgs e)
        {
            Button activeButton = (Button)sender;
            // Clicking the period that is already active does nothing, which avoids a redundant
            // reload.
            if (activeButton.BackgroundColor == SelectedPeriodButtonColor)
            {
                return;
            }

            // StyleId must hold the numeric value of an AvailablePeriods member; int.Parse throws
            // otherwise.
            selectedPeriod = (AvailablePeriods)int.Parse(activeButton.StyleId);

            // selectedPeriod is already updated, so this load uses the new period; the button
            // colours change afterwards.
            DisplayStats();

            if (LastSelectedPeriodButton != null)
            {
                LastSelectedPeriodButton.BackgroundColor = Constants.GrayNortabex;
            }
            activeButton.BackgroundColor = SelectedPeriodButtonColor;
            LastSelectedPeriodButton = activeButton;
        }

        private void OnKidPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // The placeholder entry carries ID -1, so choosing it switches back to all children.
            Child selectedChild = (Child)((Picker)sender).SelectedItem;
            selectedChildId = selectedChild.ID;
            DisplayStats();
        }

        /// <summary>
        /// Picks the plot for selectedPeriod. Day and Week use BarPlot.GetData with day-rounded
        /// ranges and date labels, Month and Year use grouped data for 12 and 6 intervals, and
        /// Alltime builds a line plot without awaiting.
        /// </summary>
        private async Task<PlotView> GetDiaperPlot()
        {
            PlotView plot = null;
            switch (selectedPeriod)
            {
                case AvailablePeriods.Day:
                    String dayPeriodTitle = Lang.Lang.dayPeriodPlotTitle;
                    var dayPeriodTimers = await BarPlot.GetData(DatabaseService.DiaperTimersDatabase.GetDiaperTimers(),
                           DateTimeExtensions.RoundUp(DateTime.Now, TimeSpan.FromDays(1)), 240, 24,
                           (DateTime low, DateTime _) => $"{low:d/M/yyyy}", selectedChildId
                       );
                    plot = BarPlot.GetBarPlot(dayPeriodTitle, dayPeriodTimers);
                    break;
                case AvailablePeriods.Week:
                    String weekPeriodTitle = Lang.Lang.weekPeriodPlotTitle;
                    var weekPeriodTimers = await BarPlot.GetData(DatabaseService.DiaperTimersDatabase.GetDiaperTimers(), 
                            DateTimeExtensions.RoundUp(DateTime.Now, TimeSpan.FromDays(1)), 1344, 7 * 24,
                            (DateTime low, DateTime high) => $"{low:d/M} - {high:d/M/yyyy}", selectedChildId
                        );
                    plot = BarPlot.GetBarPlot(weekPeriodTitle, weekPeriodTimers);
                    break;
                case AvailablePeriods.Month:
                    String monthPeriodTitle = Lang.Lang.monthPeriodPlotTitle;
                    var monthPeriodTimers = await BarPlot.GetMonthlyData(
                            DatabaseService.DiaperTimersDatabase.GetDiaperTimers(), 12, selectedChildId
                        );
                    plot = BarPlot.GetBarPlot(monthPeriodTitle, monthPeriodTimers);
                    break;
                case AvailablePeriods.Year:
                    String yearPeriodTitle = Lang.Lang.yearPeriodPlotTitle;
                    var yearPeriodTimers = await BarPlot.GetYearlyData(
                            DatabaseService.DiaperTimersDatabase.GetDiaperTimers(), 6, selectedChildId
                        );
                    plot = BarPlot.GetBarPlot(yearPeriodTitle, yearPeriodTimers);
                    break;
                case AvailablePeriods.Alltime:
                    plot = AlltimePlot.GetLinePlot(Lang.Lang.allTimePeriodPlotTitle, selectedChildId);
                    break;
            }
            return plot;
        }
    }
}
