/*
 * Makes a settings row open the detail page of the wash machine timer passed to the constructor
 * when tapped, with the tap handler attached once during construction.
 */
using Nortabex.Model;
using Nortabex.XAML.ChildAndWashMachine;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.SettingsPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WashMachineTimerSettingsView : StackLayout
    {
        private readonly WashMachineTimer washMachineTimer;

        public WashMachineTimerSettingsView(WashMachineTimer washMachineTimer)
        {
            InitializeComponent();
            this.washMachineTimer = washMachineTimer;

            AddTouchRecognizer();
        }

        private void AddTouchRecognizer()
        {
            TapGestureRecognizer tappedGesture = new TapGestureRecognizer();
            tappedGesture.Tapped += (s, e) =>
            {
                // The page is pushed on the navigation stack of the page holding this row, and the
                // returned task is not awaited.
                this.Navigation.PushAsync(new WashMachineDetailPage(washMachineTimer));
            };

            this.HorizontalChildSettingsStackLayout.GestureRecognizers.Add(tappedGesture);
        }
    }
}
