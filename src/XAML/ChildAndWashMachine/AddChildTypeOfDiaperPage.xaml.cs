/*
 * This page is the diaper-type step of adding a child. It records the chosen type and hands the
 * child, its picked image and the first-start flag on to the next page. A cloth choice goes to
 * MakeWashMachineTimer first when no active wash machine timer exists. Otherwise, both choices
 * continue to AddChildTimersPage.
 */
using System;
using Nortabex.Helper;
using Nortabex.Model;
using Nortabex.Model.Enums;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.ChildAndWashMachine
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddChildTypeOfDiaperPage : ContentPage
    {
        /// <summary>
        /// This page only sets DiaperType on the child and then passes the same object on to the
        /// next page.
        /// </summary>
        private readonly Child child;
        private readonly MediaFile imageFile;
        private readonly bool firstStart;

        public AddChildTypeOfDiaperPage(Child child, MediaFile imageFile, bool firstStart = false)
        {
            InitializeComponent();
            this.child = child;
            this.imageFile = imageFile;
            this.firstStart = firstStart;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The bar colours are applied again each time the page appears.
            ChangeColors.ChangeNavbarColors();
        }

        async void DisposableClicked(object sender, EventArgs e)
        {
            child.DiaperType = TypeOfDiaper.disposable;
            await Navigation.PushAsync(new AddChildTimersPage(child, imageFile, firstStart));
        }

        async void ClothClicked(object sender, EventArgs e)
        {
            child.DiaperType = TypeOfDiaper.cloth;
            // The type is set before the awaited lookup, so whichever page comes next sees it.
            if (await DatabaseService.WashMachineTimersDatabase.GetActiveWashMachineTimerAsync() == null)
            {
                await Navigation.PushAsync(new MakeWashMachineTimer(child, imageFile, firstStart));
            }
            else
            {
                await Navigation.PushAsync(new AddChildTimersPage(child, imageFile, firstStart));
            }
        }
    }
}
