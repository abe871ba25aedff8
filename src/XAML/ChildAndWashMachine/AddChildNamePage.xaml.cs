/*
 * Collects a child's name, birthdate and optional photo, then passes them to the diaper-type page
 * as the next step of adding a child. The photo handler checks photo-library permission and asks
 * for it if needed before opening the picker. It keeps the picked file in a field, which the Next
 * handler later forwards. The busy indicator is hidden again on each return path and in the catch
 * block.
 */
namespace Nortabex.XAML.ChildAndWashMachine {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class AddChildNamePage : ContentPage {
        /// <summary>
        /// Only forwarded to the next page; defaults to false.
        /// </summary>
        private readonly bool firstStart;
        
        /// <summary>
        /// Null until a photo is picked; a cancelled pick also sets it back to null, so Next then
        /// forwards no photo.
        /// </summary>
        private Plugin.Media.Abstractions.MediaFile imageFile;
        
        public AddChildNamePage(bool firstStart = false) {
            this.InitializeComponent();
            this.firstStart = firstStart;
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            Helper.ChangeColors.ChangeNavbarColors();
        }

        async void NextClicked(object sender, System.EventArgs e)
        {
            // Only a null or empty name blocks navigation; whitespace passes and the birthdate is
            // not checked.
            if (String.IsNullOrEmpty(this.Name.Text))
            {
                await DisplayAlert(Lang.Lang.warningTitleAddChildNamePage, Lang.Lang.warningMessageAddChildNamePage, "OK");
                return;
            }

            var child = new Model.Child();
            child.Name = this.Name.Text;
            child.Birthdate = this.Birthdate.Date;

            // The child is not stored here; it travels with the photo and flag to the next page.
            await Navigation.PushAsync(new AddChildTypeOfDiaperPage(child, imageFile, firstStart));
        }

        async void ChoosePhotoClicked(object sender, System.EventArgs e)
        {
            try
            {
                Indicator.IsRunning = true;
                Indicator.IsVisible = true;

                // The media plugin is initialised before the picker is used.
                await Plugin.Media.CrossMedia.Current.Initialize();

                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Photos>();
                if (status != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Photos>();
                }

                // Checked again so that both an initial denial and a refused request end here.
                if (status != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    await DisplayAlert(Lang.Lang.permisionWarningTitleAddChildNamePage, Lang.Lang.permisionWarningMessageAddChildNamePage, "Ok");

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                        Indicator.IsRunning = false;
                        Indicator.IsVisible = false;
                    });
                    return;
                }

                imageFile = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(
                    new Plugin.Media.Abstractions.PickMediaOptions { SaveMetaData = true }
                );

                if (imageFile == null)
                {
                    Indicator.IsRunning = false;
                    Indicator.IsVisible = false;
                    return;
                }

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    // The stream factory reads the field when the image loads, not when the source
                    // is set.
                    ChildImage.Source = Xamarin.Forms.ImageSource.FromStream(
                        () => { return imageFile.GetStream(); }
                    );
                });

                Indicator.IsRunning = false;
                Indicator.IsVisible = false;
            }
            catch (Exception)
            {
                // Any exception, including picker failures, shows the permission alert.
                await DisplayAlert(Lang.Lang.permisionWarningTitleAddChildNamePage, Lang.Lang.permisionWarningMessageAddChildNamePage, "Ok");

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    Indicator.IsRunning = false;
                    Indicator.IsVisible = false;
                });
            }
        }
    }
}
