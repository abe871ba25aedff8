/*
 * Edits one child record: it shows the child's photo, diaper type and three reminder intervals
 * (day, night, potty), and lets the user change them, choose which timer should run, replace or
 * remove the photo, or delete the child. Interval, diaper-type and timer choices change the shared
 * child instance in memory and the activation flags. They reach the databases only when Done is
 * tapped: the child is saved, then each timer's record is created, updated or closed. OnAppearing
 * reloads the display each time the page shows. The activation flags are seeded from the database
 * there, changed by SetActiveTimer and read by DoneButtonClicked.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Nortabex.Helper;
using Xamarin.Essentials;

namespace Nortabex.XAML.ChildAndWashMachine
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildDetailPage : ContentPage
    {
        /// <summary>
        /// Same instance used as BindingContext; every handler mutates it in place, so bound XAML
        /// and the later SaveChildAsync see the edits.
        /// </summary>
        private readonly Model.Child child;

        /// <summary>
        /// Which timers should be running when Done is tapped. SetActiveTimer leaves at most one
        /// set, but DisplayData can set several if the database holds several active timers.
        /// </summary>
        private bool activateDayTimer;
        private bool activateNightTimer;
        private bool activatePottyTimer;

        public ChildDetailPage(Model.Child child)
        {
            InitializeComponent();

            this.child = child;
            BindingContext = this.child;
        }

        private async Task DisplayImage()
        {
            byte[] imageBytes;

            // An empty byte array means the child has no usable image, so the placeholder is shown
            // and the remove button hidden.
            if ((await ImageManipulation.LoadImageBytesAsync(child.PathToImage)).Length > 0)
            {
                imageBytes = await ImageManipulation.LoadImageBytesAsync(child.PathToImage);
                // The factory builds a fresh MemoryStream over the same bytes each time the image
                // source is read.
                ChildImage.Source = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                RemoveImageButton.IsVisible = true;
            }
            else
            {
                ChildImage.Source = "ChildPlaceholderFull";
                RemoveImageButton.IsVisible = false;
            }
        }

        private async Task DisplayData()
        {
            await DisplayImage();

            SecondaryTextLabel.Text = string.Format(Lang.Lang.addChildTimersPageSecondaryText, child.Name);

            // Only the matching button is highlighted here; the other keeps the styling it already
            // has.
            if (child.DiaperType == Model.Enums.TypeOfDiaper.cloth)
            {
                ClothButton.BackgroundColor = Constants.TurquoiseNortabex;
                ClothButton.TextColor = Color.White;
            }
            else
            {
                DisposableButton.BackgroundColor = Constants.TurquoiseNortabex;
                DisposableButton.TextColor = Color.White;
            }

            DayIntervalLabel.Text = StringFormatter.FormatInterval(child.DayInterval, false);
            NightIntervalLabel.Text = StringFormatter.FormatInterval(child.NightInterval, false);
            PottyIntervalLabel.Text = StringFormatter.FormatInterval(child.PottyInterval, true);

            // OnAppearing can run again when the page reappears. Once any flag is set, the
            // database is not reread, so an unsaved timer choice made on this page is not
            // overwritten by stored state.
            if (activateDayTimer || activateNightTimer || activatePottyTimer)
            {
                return;
            }

            // Each active timer highlights its button and sets its flag; timers of all three types
            // can be marked at once.
            foreach (var timer in await DatabaseService.DiaperTimersDatabase.GetActiveDiaperTimersAsync(child.ID))
            {
                if (timer.TimerType == Model.Enums.TypeOfTimer.day)
                {
                    DayButton.BackgroundColor = Constants.TurquoiseNortabex;
                    DayButton.TextColor = Color.White;
                    activateDayTimer = true;
                }
                if (timer.TimerType == Model.Enums.TypeOfTimer.night)
                {
                    NightButton.BackgroundColor = Constants.TurquoiseNortabex;
                    NightButton.TextColor = Color.White;
                    activateNightTimer = true;
                }
                if (timer.TimerType == Model.Enums.TypeOfTimer.potty)
                {
                    PottyButton.BackgroundColor = Constants.TurquoiseNortabex;
                    PottyButton.TextColor = Color.White;
                    activatePottyTimer = true;
                }
            }
        }

        /// <summary>
        /// Runs every time the page appears; the busy indicator is hidden only after DisplayData
        /// finishes.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            ChangeColors.ChangeNavbarColors();
            await DisplayData();

            Indicator.IsRunning = false;
            Indicator.IsVisible = false;
        }

        private void DisposableClicked(object sender, EventArgs e)
        {
            DisposableButton.BackgroundColor = Constants.TurquoiseNortabex;
            DisposableButton.TextColor = Color.White;
            ClothButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            ClothButton.TextColor = Constants.TurquoiseNortabex;

            child.DiaperType = Model.Enums.TypeOfDiaper.disposable;
        }

        private void ClothClicked(object sender, EventArgs e)
        {
            ClothButton.BackgroundColor = Constants.TurquoiseNortabex;
            ClothButton.TextColor = Color.White;
            DisposableButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            DisposableButton.TextColor = Constants.TurquoiseNortabex;

            child.DiaperType = Model.Enums.TypeOfDiaper.cloth;
        }

        /// <summary>
        /// Raises the day interval by 1800 up to a ceiling of 10800, e.g. 9000 becomes 10800 and
        /// the plus button is disabled. The minus button is re-enabled first because any press of
        /// plus leaves room to step down.
        /// </summary>
        private void PlusDayTimerClicked(object sender, EventArgs e)
        {
            DayMinusButton.IsEnabled = true;

            if (child.DayInterval >= 10800)
            {
                return;
            }

            child.DayInterval = child.DayInterval + 1800;
            DayIntervalLabel.Text = StringFormatter.FormatInterval(child.DayInterval, false);

            if (child.DayInterval >= 10800)
            {
                DayPlusButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Lowers the day interval by 1800 down to a floor of 5400, e.g. 7200 becomes 5400 and the
        /// minus button is disabled; at the floor the early return leaves the value untouched.
        /// </summary>
        private void MinusDayTimerClicked(object sender, EventArgs e)
        {
            DayPlusButton.IsEnabled = true;

            if (child.DayInterval <= 5400)
            {
                return;
            }

            child.DayInterval = child.DayInterval - 1800;
            DayIntervalLabel.Text = StringFormatter.FormatInterval(child.DayInterval, false);

            if (child.DayInterval <= 5400)
            {
                DayMinusButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Night interval moves in steps of 1800 between 10800 and 43200, with the same
        /// enable/disable handling as the day buttons.
        /// </summary>
        private void PlusNightTimerClicked(object sender, EventArgs e)
        {
            NightMinusButton.IsEnabled = true;

            if (child.NightInterval >= 43200)
            {
                return;
            }

            child.NightInterval = child.NightInterval + 1800;
            NightIntervalLabel.Text = StringFormatter.FormatInterval(child.NightInterval, false);

            if (child.NightInterval >= 43200)
            {
                NightPlusButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Lowers the night interval by 1800 with a floor of 10800, e.g. 12600 becomes 10800 and
        /// minus is disabled.
        /// </summary>
        private void MinusNightTimerClicked(object sender, EventArgs e)
        {
            NightPlusButton.IsEnabled = true;

            if (child.NightInterval <= 10800)
            {
                return;
            }

            child.NightInterval = child.NightInterval - 1800;
            NightIntervalLabel.Text = StringFormatter.FormatInterval(child.NightInterval, false);

            if (child.NightInterval <= 10800)
            {
                NightMinusButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Potty interval uses smaller steps of 600 between 1800 and 5400, e.g. 4800 becomes 5400
        /// and plus is disabled; it is formatted with the true flag, unlike day and night.
        /// </summary>
        private void PlusPottyTimerClicked(object sender, EventArgs e)
        {
            PottyMinusButton.IsEnabled = true;

            if (child.PottyInterval >= 5400)
            {
                return;
            }

            child.PottyInterval = child.PottyInterval + 600;
            PottyIntervalLabel.Text = StringFormatter.FormatInterval(child.PottyInterval, true);

            if (child.PottyInterval >= 5400)
            {
                PottyPlusButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Lowers the potty interval by 600 with a floor of 1800, e.g. 2400 becomes 1800 and minus
        /// is disabled.
        /// </summary>
        private void MinusPottyTimerClicked(object sender, EventArgs e)
        {
            PottyPlusButton.IsEnabled = true;

            if (child.PottyInterval <= 1800)
            {
                return;
            }

            child.PottyInterval = child.PottyInterval - 600;
            PottyIntervalLabel.Text = StringFormatter.FormatInterval(child.PottyInterval, true);

            if (child.PottyInterval <= 1800)
            {
                PottyMinusButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Makes the timer buttons mutually exclusive: all three are reset to the unselected colors
        /// and flags, then 1 selects day, 2 night and 3 potty. Any other number leaves every timer
        /// off.
        /// </summary>
        private void SetActiveTimer(int buttonNumber)
        {
            DayButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            NightButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            PottyButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;

            DayButton.TextColor = Constants.TurquoiseNortabex;
            NightButton.TextColor = Constants.TurquoiseNortabex;
            PottyButton.TextColor = Constants.TurquoiseNortabex;

            activateDayTimer = false;
            activateNightTimer = false;
            activatePottyTimer = false;

            switch (buttonNumber)
            {
                case 1:
                    activateDayTimer = true;
                    DayButton.BackgroundColor = Constants.TurquoiseNortabex;
                    DayButton.TextColor = Color.White;
                    break;

                case 2:
                    activateNightTimer = true;
                    NightButton.BackgroundColor = Constants.TurquoiseNortabex;
                    NightButton.TextColor = Color.White;
                    break;

                case 3:
                    activatePottyTimer = true;
                    PottyButton.BackgroundColor = Constants.TurquoiseNortabex;
                    PottyButton.TextColor = Color.White;
                    break;

                default:
                    break;
            }
        }

        private void DayTimerClicked(object sender, EventArgs e)
        {
            SetActiveTimer(1);
        }
        private void NightTimerClicked(object sender, EventArgs e)
        {
            SetActiveTimer(2);
        }

        private void PottyTimerClicked(object sender, EventArgs e)
        {
            SetActiveTimer(3);
        }

        /// <summary>
        /// Brings the stored timer of one type in line with the page. If activated, an existing
        /// active timer gets the current diaper type and interval, or a new one starting now is
        /// created. If not activated, an existing active timer is ended by setting Done to now.
        /// With neither, nothing is written.
        /// </summary>
        private async Task ChangeDiaperTimer(bool activated, double interval, Model.Enums.TypeOfTimer typeOfTimer)
        {
            var diaperTimer = await DatabaseService.DiaperTimersDatabase.GetActiveDiaperTimerByTimerTypeAsync(child.ID, typeOfTimer);

            if (activated)
            {
                if (diaperTimer != null)
                {
                    diaperTimer.DiaperType = child.DiaperType;
                    diaperTimer.Periodicity = interval;
                }
                else
                {
                    diaperTimer = new Model.DiaperTimer(child.ID, typeOfTimer, DateTime.Now, interval, child.DiaperType);
                }
                await diaperTimer.SaveTimer();
            }
            else if (diaperTimer != null)
            {
                diaperTimer.Done = DateTime.Now;
                await diaperTimer.SaveTimer();
            }
        }

        /// <summary>
        /// The child is saved before its timers so the stored record holds the edited intervals and
        /// diaper type; each timer type is then handled in turn from its flag and interval.
        /// </summary>
        private async void DoneButtonClicked(object sender, EventArgs e)
        {
            await DatabaseService.ChildrenDatabase.SaveChildAsync(child);

            await ChangeDiaperTimer(activateDayTimer, child.DayInterval, Model.Enums.TypeOfTimer.day);
            await ChangeDiaperTimer(activateNightTimer, child.NightInterval, Model.Enums.TypeOfTimer.night);
            await ChangeDiaperTimer(activatePottyTimer, child.PottyInterval, Model.Enums.TypeOfTimer.potty);

            var washMachineTimer = await DatabaseService.WashMachineTimersDatabase.GetActiveWashMachineTimerAsync();

            // Cloth diapers with no active wash machine timer lead on to the wash machine setup
            // page; every other case returns to the root page.
            if (child.DiaperType == Model.Enums.TypeOfDiaper.cloth && washMachineTimer == null)
            {
                await Navigation.PushAsync(new MakeWashMachineTimer());
            }
            else
            {
                await Navigation.PopToRootAsync();
            }
        }

        private async void RemoveChildClicked(object sender, EventArgs e)
        {
            // The button is disabled while the confirmation is open so repeated taps cannot stack
            // alerts; it is re-enabled only when the user declines.
            var button = (Button)sender;
            button.IsEnabled = false;
            if (await DisplayAlert(Lang.Lang.removeWarningTitleButtonChildDetailPage, Lang.Lang.removeWarningMessageButtonChildDetailPage, Lang.Lang.removeWarningYesButtonChildDetailPage, Lang.Lang.removeWarningNoButtonChildDetailPage))
            {
                // The image file is removed before the child record is deleted, while
                // child.PathToImage is still at hand.
                ImageManipulation.RemoveImage(child.PathToImage);
                await DatabaseService.ChildrenDatabase.DeleteChildAsync(child);
                await Navigation.PopToRootAsync();
            }
            else
            {
                button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows the busy indicator, initializes the media plugin, then checks and, if needed,
        /// requests photo permission. A refusal shows a warning and stops. A cancelled pick (null
        /// file) just hides the indicator. Otherwise the photo is previewed, saved for the child,
        /// and the remove button is shown.
        /// </summary>
        private async void OnChildImageTapped(object sender, EventArgs e)
        {
            try
            {
                Indicator.IsRunning = true;
                Indicator.IsVisible = true;

                await CrossMedia.Current.Initialize();

                var status = await Permissions.CheckStatusAsync<Permissions.Photos>();

                if (status != PermissionStatus.Granted)
                {
                    // Permission is requested only when the check did not already return Granted;
                    // the result is checked again below.
                    status = await Permissions.RequestAsync<Permissions.Photos>();
                }

                if (status != PermissionStatus.Granted)
                {
                    await DisplayAlert(Lang.Lang.permisionWarningTitleAddChildNamePage, Lang.Lang.permisionWarningMessageAddChildNamePage, "Ok");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Indicator.IsRunning = false;
                        Indicator.IsVisible = false;
                    });
                    return;
                }

                var imageFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());

                if (imageFile == null)
                {
                    Indicator.IsRunning = false;
                    Indicator.IsVisible = false;
                    return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The preview opens a new stream from the picked file each time the image
                    // source is read.
                    ChildImage.Source = ImageSource.FromStream(() => imageFile.GetStream());
                });

                // Passes the child so ImageManipulation can associate the saved file with it; the
                // indicator is hidden only after this save completes.
                await ImageManipulation.SaveImageFile(imageFile, child);

                Indicator.IsRunning = false;
                Indicator.IsVisible = false;
                RemoveImageButton.IsVisible = true;
            }
            catch (Exception)
            {
                // Any failure in the flow, not only a permission problem, ends with the same
                // permission warning and hides the indicator.
                await DisplayAlert(Lang.Lang.permisionWarningTitleAddChildNamePage, Lang.Lang.permisionWarningMessageAddChildNamePage, "Ok");
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsRunning = false;
                    Indicator.IsVisible = false;
                });
            }
        }

        /// <summary>
        /// After the user confirms, SaveImageFile is called with a null media file, and
        /// DisplayImage then rereads child.PathToImage. If no bytes load, it shows the placeholder
        /// and hides the remove button. On either answer the indicator is hidden again.
        /// </summary>
        private async void OnChildImageRemoveClicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Indicator.IsRunning = true;
                Indicator.IsVisible = true;
            });

            if (await DisplayAlert(Lang.Lang.removePhotoWarning, "", Lang.Lang.removePhotoWarningYes, Lang.Lang.removePhotoWarningNo))
            {
                await ImageManipulation.SaveImageFile((MediaFile)null, child);
                await DisplayImage();
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsRunning = false;
                    Indicator.IsVisible = false;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsRunning = false;
                    Indicator.IsVisible = false;
                });
            }
        }
    }
}
