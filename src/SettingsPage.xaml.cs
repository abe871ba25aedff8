/*
 * Shows the settings screen. Tapping two labels opens external links, and each time the page
 * appears it rebuilds the children list and the active wash machine timer from the database while
 * a busy indicator spins. OnAppearing awaits DisplayChildren and then DisplayWashMachineTimer, and
 * each of them fills its own stack layout. The add-child button pushes a separate page, and coming
 * back to this page runs OnAppearing again, which reloads the list.
 */
using Nortabex.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Nortabex.Lang;
using DatabaseService = Nortabex.DatabaseService;
using Nortabex.Model;
using Xamarin.Essentials;
using Nortabex.XAML.ChildAndWashMachine;
using Nortabex.XAML.SettingsPage;

namespace Nortabex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            var siteGesture = new TapGestureRecognizer();
            siteGesture.Tapped += async (sender, args) =>
            {
                await Launcher.OpenAsync(Lang.Lang.settingsNortabexSiteLink);
            };
            SiteLabel.GestureRecognizers.Add(siteGesture);

            var policyGesture = new TapGestureRecognizer();
            policyGesture.Tapped += async (sender, args) =>
            {
                await Launcher.OpenAsync(Lang.Lang.settingsNortabexPolicyLink);
            };
            PolicyLabel.GestureRecognizers.Add(policyGesture);

        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            ChangeColors.ChangeNavbarColors();

            Indicator.IsRunning = true;
            Indicator.IsVisible = true;

            // The installed UI culture, not the current thread culture, picks the logo. Slovak or
            // Czech devices get the CZ image, and every other culture, German included, gets the
            // EN image.
            if (CultureInfo.InstalledUICulture.Equals(new CultureInfo("sk-SK")) || CultureInfo.InstalledUICulture.Equals(new CultureInfo("cs-CZ")))
            {
                LogoImage.Source = "AlvoViaCZ";
            }
            else if (CultureInfo.InstalledUICulture.Parent.Equals(new CultureInfo("de")))
            {
                LogoImage.Source = "AlvoViaEN";
            }
            else
            {
                LogoImage.Source = "AlvoViaEN";
            }


            // Both loads are awaited in turn, so the indicator stays visible until both sections
            // are rebuilt.
            await DisplayChildren();
            await DisplayWashMachineTimer();

            Indicator.IsRunning = false;
            Indicator.IsVisible = false;

        }


        private async void OnAddChildClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AddChildNamePage(false));
        }


        private async Task DisplayChildren()
        {
            // Clearing first stops each new appearance from adding a second copy of every child
            // view.
            ChildrenStackLayout.Children.Clear();

            List<Child> children = await DatabaseService.ChildrenDatabase.GetChildrenAsync();

            foreach (Child child in children)
            {
                ChildSettingsView childSettingsView = new ChildSettingsView(child);
                ChildrenStackLayout.Children.Add(childSettingsView);
            }

        }


        private async Task DisplayWashMachineTimer()
        {
            WashMachineStackLayout.Children.Clear();

            WashMachineTimer washMachineTimer = await DatabaseService.WashMachineTimersDatabase.GetActiveWashMachineTimerAsync();

            // With no active timer, a message label takes the place of the timer view, so the
            // section is never left blank.
            if (washMachineTimer == null)
            {
                Label label = new Label { Text = Lang.Lang.noWashMachineTimerToShow };
                WashMachineStackLayout.Children.Add(label);
                return;
            }

            WashMachineTimerSettingsView washMachineTimerSettingsView = new WashMachineTimerSettingsView(washMachineTimer);
            WashMachineStackLayout.Children.Add(washMachineTimerSettingsView);
        }
    }
}
