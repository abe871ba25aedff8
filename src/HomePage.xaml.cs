/*
 * Drives the home screen. When the page is built, it subscribes to tip changes and diaper-timer
 * saves and shows the birthday and diaper-milestone banners. Each time the page appears, it
 * rebuilds the child and wash-machine timer views from the database, offers a day/night switch
 * based on the clock, and starts one repeating 60-second refresh of remaining times. The day/night
 * button asks for confirmation, reworks the potty and diaper timers for the mode being left, flips
 * Settings.IsDay, reschedules notifications once and then re-runs OnAppearing. UI changes that
 * follow awaited database calls are posted with Device.BeginInvokeOnMainThread.
 */
using Plugin.LocalNotifications;
using System;
using System.Linq;
using System.Threading.Tasks;
using Nortabex.Globals;
using Nortabex.Helper;
using Nortabex.Lang;
using Nortabex.Model;
using Nortabex.Model.Enums;
using Nortabex.Model.Notifications;
using Nortabex.XAML.HomePage;
using Nortabex.XAML.Tips;
using Nortabex.XAML.Tips.Model;
using OxyPlot;
using OxyPlot.Series;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using ImageSource = Xamarin.Forms.ImageSource;

namespace Nortabex
{
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Set on the first appearance and never cleared, because OnAppearing runs every time the
        /// page is shown and would otherwise start another 60-second timer each time.
        /// </summary>
        bool reloadTimerStarted;

        public HomePage()
        {
            this.InitializeComponent();

            // Any property change on the tips singleton re-runs the banner check, not just a
            // change to one particular property.
            TipsSingleton.Instance.PropertyChanged += ShowNewTipsLoadedNotification;

            ShowBirthdayNotification();
            ShowDiaperChangerOfTheYear();
            // Re-checks the milestone on every saved diaper timer, so finishing a change can show
            // or hide the banner straight away.
            DatabaseService.DiaperTimersDatabase.DiaperTimerSaved += (sender, args) => {
                ShowDiaperChangerOfTheYear();
            };
            // The handler is attached before the reload starts, so a change raised by the reload
            // is seen.
            TipsSingleton.Instance.ReloadTips();
        }

        void ShowNewTipsLoadedNotification(object sender, EventArgs eventArgs)
        {
            // A null or false value leaves the banner as it is; this handler only ever shows it.
            if(TipsSingleton.Instance.NewTipsAvailable.HasValue && TipsSingleton.Instance.NewTipsAvailable == true)
            {
                this.NewTipsFrame.IsVisible = true;
                var tapGestureRecognizer = new TapGestureRecognizer();
                // One tap hides the banner, drops its recognizer and clears the flag, so the
                // banner does not return until new tips are flagged again.
                tapGestureRecognizer.Tapped += ( s, e) => {
                    this.NewTipsFrame.GestureRecognizers.Clear();
                    this.NewTipsFrame.IsVisible = false;
                    TipsSingleton.Instance.NewTipsAvailable = false;
                    Navigation.PushAsync(new TipsCategoriesPage());
                };
                // Clearing before adding keeps exactly one recognizer, even when the event fires
                // several times.
                this.NewTipsFrame.GestureRecognizers.Clear();
                this.NewTipsFrame.GestureRecognizers.Add(tapGestureRecognizer);
            }
        }

        async void ShowBirthdayNotification()
        {
            // Only month and day are compared, so a child matches on every anniversary whatever
            // the year; a 29 February birthdate matches only in leap years.
            var bdKids = (await DatabaseService.ChildrenDatabase.GetChildrenDB().ToListAsync()).Where(child =>
                child.Birthdate.Month == DateTime.Today.Month && child.Birthdate.Day == DateTime.Today.Day);
            
            // Materialises the deferred Where once, so Any, Count and Select do not each re-run
            // the filter.
            var children = bdKids as Child[] ?? bdKids.ToArray();
            // Names are joined with the localized separator, so children A and B become A, then
            // the separator, then B; with no matches the result is empty and unused.
            var bdKidsString = string.Join(Lang.Lang.birthdayAnd, children.Select(child => child.Name).ToArray());

            if (children.Any())
            {
                Device.BeginInvokeOnMainThread(() => {
                    this.BirthdayFrame.IsVisible = true;
                    // The count picks the singular or plural format string, and the joined names
                    // fill it.
                    this.BirthdayLabel.Text = string.Format( children.Count() == 1 ? Lang.Lang.birthdaySingularText : Lang.Lang.birthdayPluralText, bdKidsString);
                });
            }

        }
        
        async void ShowDiaperChangerOfTheYear()
        {
            var doneDipersCount = await DatabaseService.DiaperTimersDatabase.GetDoneDipersCount();
            // The banner appears only when the done count exactly equals a milestone value; any
            // other count hides it.
            if (Constants.diaperChangeMilestones.Contains(doneDipersCount))
            {
                Device.BeginInvokeOnMainThread(() => {
                    this.DiaperChangerOfTheYearFrame.IsVisible = true;
                    this.DiaperChangerOfTheYearLabel.Text =
                        string.Format(Lang.Lang.diaperChangerOfTheYearString, doneDipersCount);
                    this.DiaperChangerOfTheYearFrame.GestureRecognizers.Clear();
                    var diaperChangerOfTheYearString = string.Format(Lang.Lang.diaperChangerOfTheYearStringToShare, doneDipersCount);
                    // The share recognizer gets the plain text, plus a URL whose template receives
                    // the URL-encoded text, so spaces and punctuation survive in the link.
                    this.DiaperChangerOfTheYearFrame.GestureRecognizers.Add(ShareUtils.GetTapToshareRecoginzer(diaperChangerOfTheYearString, string.Format(Lang.Lang.shareDiaperChangerOfTheYearUrl, System.Web.HttpUtility.UrlEncode(diaperChangerOfTheYearString))));
                });
            
            }
            else
            {
                // Removing the recognizer as well stops a banner that no longer applies from still
                // being shareable.
                Device.BeginInvokeOnMainThread(() => {
                    this.DiaperChangerOfTheYearFrame.IsVisible = false;
                    this.DiaperChangerOfTheYearFrame.GestureRecognizers.Clear();
                });
            }
        }
        /// <summary>
        /// Hard casts require both layouts to hold only ChildView and WashMachineTimerView items;
        /// any other view would throw InvalidCastException.
        /// </summary>
        void ReloadRemainingTime()
        {
            foreach (var childView in ChildrenStackLayout.Children)
            {
                ((ChildView) childView).ReloadRemainingTime();
            }
            foreach (var washMachineTimerView in WashMachineTimerStackLayout.Children)
            {
                ((WashMachineTimerView) washMachineTimerView).ReloadRemainingTime();
            }
        }

        /// <summary>
        /// The layout is cleared first, so repeated appearances do not add duplicate views.
        /// </summary>
        async Task DisplayChildren()
        {
            ChildrenStackLayout.Children.Clear();
            foreach (var child in await DatabaseService.ChildrenDatabase.GetChildrenAsync())
            {
                ChildView childView = new ChildView(child, this);
                Device.BeginInvokeOnMainThread(() => { ChildrenStackLayout.Children.Add(childView); });
            }
        }

        async Task DisplayWashMachineTimer()
        {
            WashMachineTimerStackLayout.Children.Clear();
            // At most one active wash-machine timer is shown; with none, the heading is hidden and
            // the layout stays empty.
            var washMachineTimer = await DatabaseService.WashMachineTimersDatabase.GetActiveWashMachineTimerAsync();

            if (washMachineTimer == null)
            {
                WashMachineTimerMainTextLabel.IsVisible = false;
                return;
            }
            
            WashMachineTimerMainTextLabel.IsVisible = true;
            WashMachineTimerView washMachineTimerView = new WashMachineTimerView(washMachineTimer, this);
            Device.BeginInvokeOnMainThread(() =>
            {
                WashMachineTimerStackLayout.Children.Add(washMachineTimerView);
            });
        }

        void DisplayDayOrNightChanger()
        {
            // The night window wraps past midnight. With, say, Night at 20 and Morning at 7, hours
            // 22 and 3 both qualify. The prompt appears only while the app is still in day mode.
            if (DateTime.Now.Hour >= Constants.Night.Hours || DateTime.Now.Hour < Constants.Morning.Hours)
            {
                if (Settings.IsDay)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DayOrNightLabel.Text = Lang.Lang.itsGettingLateHomePage;
                        DayOrNightButton.Text = Lang.Lang.changeToNightButtonHomePage;
                        DayOrNightFrame.IsVisible = true;
                    });
                    
                }
            }

            // The day window lies between Morning and Night and is offered only while in night
            // mode. The frame is never hidden here; ChangeDayOrNight hides it.
            if (DateTime.Now.Hour < Constants.Night.Hours)
            {
                if (DateTime.Now.Hour >= Constants.Morning.Hours && !Settings.IsDay)
                {
                    
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DayOrNightLabel.Text = Lang.Lang.itsGettingEarlyHomePage;
                        DayOrNightButton.Text = Lang.Lang.changeToDayButtonHomePage;
                        DayOrNightFrame.IsVisible = true;
                    });

                }
            }
        }

        /// <summary>
        /// Runs on every appearance, and ChangeDayOrNight also calls it directly to rebuild the
        /// page after a mode switch.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            ChangeColors.ChangeNavbarColors();

            await DisplayChildren();
            await DisplayWashMachineTimer();
            DisplayDayOrNightChanger();
            ReloadRemainingTime();

            Indicator.IsRunning = false;
            Indicator.IsVisible = false;

            // Later appearances refresh the views but reuse the timer started on the first
            // appearance.
            if (reloadTimerStarted)
            {
                return;
            }
            reloadTimerStarted = true;
            // Because the callback always returns true, the timer repeats for the life of the app,
            // including while the page is not on screen.
            Device.StartTimer(TimeSpan.FromSeconds(60),
 () => {
                    ReloadRemainingTime();
                    return true; // True = Repeat again, False = Stop the timer
                }
 );
        }

        /// <summary>
        /// Only the children list is refreshed afterwards; the wash-machine section is left as it
        /// was.
        /// </summary>
        async void GenerateSampleData(object sender, EventArgs e)
        {
            Indicator.IsRunning = true;
            Indicator.IsVisible = true;
            await DataGenerator.GenerateSampleData();
            await DisplayChildren();
            Indicator.IsRunning = false;
            Indicator.IsVisible = false;
        }
        

        /// <summary>
        /// wasDay is the mode being left. Leaving day moves each undone potty timer to end at the
        /// next Morning hour: at 21:00 with Morning at 7, Periodicity becomes the 10 hours to
        /// tomorrow 07:00, or 36000 seconds; at 02:00 it becomes 5 hours to today 07:00, or 18000
        /// seconds.
        /// </summary>
        async Task ReschedulePottyTimers(bool wasDay)
        {
            if (wasDay)
            {
                foreach (var pottyTimer in await DatabaseService.DiaperTimersDatabase.GetOnlyUndonePottyTimerAsync())
                {
                    if (DateTime.Now.Hour >= Constants.Morning.Hours)
                    {
                        pottyTimer.Created = DateTime.Now;
                        pottyTimer.Periodicity = (DateTime.Today.AddDays(1).AddSeconds(
                                                      Constants.Morning.Hours * 60 * 60) - DateTime.Now)
                            .TotalSeconds;
                        pottyTimer.EstimatedTimeOfCompletion = pottyTimer.Created.AddSeconds(pottyTimer.Periodicity);
                    }
                    else
                    {
                        pottyTimer.Created = DateTime.Now;
                        pottyTimer.Periodicity = (DateTime.Today.AddSeconds(
                                                      Constants.Morning.Hours * 60 * 60) - DateTime.Now)
                            .TotalSeconds;
                        pottyTimer.EstimatedTimeOfCompletion = pottyTimer.Created.AddSeconds(pottyTimer.Periodicity);
                    }
                    // Notifications are rescheduled once, at the end of ChangeDayOrNight, rather
                    // than per timer.
                    await pottyTimer.SaveTimerNoReschedule();
                }

            }
            else
            {
                // Leaving night closes each undone potty timer now and starts a fresh one from now
                // with the child's PottyInterval, keeping the timer type and diaper type.
                foreach (var pottyTimer in await DatabaseService.DiaperTimersDatabase.GetOnlyUndonePottyTimerAsync())
                {
                    pottyTimer.Done = DateTime.Now;
                    await pottyTimer.SaveTimerNoReschedule();
                    var child = await DatabaseService.ChildrenDatabase.GetChildAsync(pottyTimer.ChildId);
                    var newPottyTimer = new DiaperTimer(pottyTimer.ChildId, pottyTimer.TimerType, DateTime.Now, child.PottyInterval, pottyTimer.DiaperType);
                    await newPottyTimer.SaveTimerNoReschedule();
                }

            }
        }

        /// <summary>
        /// Every active diaper timer is closed now and replaced with the opposite type: after day
        /// comes a night timer on NightInterval, and after night a day timer on DayInterval,
        /// keeping the diaper type.
        /// </summary>
        async Task RescheduleDiaperTimers(bool wasDay)
        {
            foreach (var doneTimer in await DatabaseService.DiaperTimersDatabase.GetActiveOnlyDiaperTimersAsync())
            {
               
                var child = await DatabaseService.ChildrenDatabase.GetChildAsync(doneTimer.ChildId);

                doneTimer.Done = DateTime.Now;
                await doneTimer.SaveTimerNoReschedule();
                
                DiaperTimer newTimer;
                if (wasDay)
                {
                    newTimer = new DiaperTimer(child.ID, TypeOfTimer.night, DateTime.Now, child.NightInterval, doneTimer.DiaperType);
                }
                else
                {
                    newTimer = new DiaperTimer(child.ID, TypeOfTimer.day, DateTime.Now, child.DayInterval, doneTimer.DiaperType);
                }

                await newTimer.SaveTimerNoReschedule();
            }

        }

        async void ChangeDayOrNight(object sender, EventArgs e){

            // The handler assumes it is wired only to a Button; any other sender would throw on
            // this cast.
            Button button = (Button) sender;
            Device.BeginInvokeOnMainThread(() =>
            {
                button.IsEnabled = false;
                Indicator.IsRunning = true;
                Indicator.IsVisible = true;
            });

            // Cancelling restores the button and indicator and changes nothing else.
            if (!await this.DisplayAlert(Lang.Lang.areYouSureWarning, "", Lang.Lang.warningYes, Lang.Lang.warningNo))
            {
                button.IsEnabled = true;
                Indicator.IsRunning = false;
                Indicator.IsVisible = false;
                return;
            }

            // Both branches pass the current IsDay before flipping it, so the reschedule methods
            // always receive the mode being left.
            if (Settings.IsDay)
            {
                await ReschedulePottyTimers(Settings.IsDay);
                await RescheduleDiaperTimers(Settings.IsDay);
                Settings.IsDay = false;
            }
            else
            {
                await ReschedulePottyTimers(Settings.IsDay);
                await RescheduleDiaperTimers(Settings.IsDay);
                Settings.IsDay = true;
            }

            // One reschedule covers all the timers saved above.
            await NotificationService.RescheduleNotifications();
            Device.BeginInvokeOnMainThread(() =>
            {
                button.IsEnabled = true;
                this.DayOrNightFrame.IsVisible = false;
                // Re-running OnAppearing rebuilds the views and stops the indicator;
                // reloadTimerStarted keeps it from starting a second refresh timer.
                this.OnAppearing();
            });
        }
        
    }
}
