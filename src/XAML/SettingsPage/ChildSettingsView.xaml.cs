/*
 * Fills a settings row with one child's name, birthdate and, when its stored image has bytes,
 * photo, and makes the row open that child's detail page when tapped. The constructor stores the
 * child and then starts DisplayChild, which sets the labels at once but sets the image only after
 * the load completes.
 */
using Nortabex.Helper;
using Nortabex.Model;
using Nortabex.XAML.ChildAndWashMachine;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.SettingsPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildSettingsView : StackLayout
    {
        private readonly Child child;

        public ChildSettingsView(Child child)
        {
            InitializeComponent();
            this.child = child;

            DisplayChild();
        }

        private async void DisplayChild()
        {
            this.ChildNameLabel.Text = child.Name;
            // Day, month and year are zero-padded and separated by a dot and space, so 5 March
            // 2019 shows as "05. 03. 2019".
            this.ChildBirthdateLabel.Text = child.Birthdate.ToString("dd. MM. yyyy");

            // An empty byte array means no image, and the image control keeps whatever the markup
            // gave it.
            if ((await ImageManipulation.LoadImageBytesAsync(child.PathToImage)).Length != 0)
            {
                byte[] bytes = await ImageManipulation.LoadImageBytesAsync(child.PathToImage);
                // The factory builds a new stream over the same bytes each time the source is
                // read.
                ChildImage.Source = ImageSource.FromStream(() => { return new MemoryStream(bytes); });
                ChildImage.Aspect = Aspect.AspectFill;
                ChildImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                ChildImage.VerticalOptions = LayoutOptions.FillAndExpand;
                ChildImage.HeightRequest = 50;
                ChildImage.WidthRequest = 50;
            }

            TapGestureRecognizer tappedGesture = new TapGestureRecognizer();
            tappedGesture.Tapped += (s, e) =>
            {
                this.Navigation.PushAsync(new ChildDetailPage(child));
            };

            this.HorizontalChildSettingsStackLayout.GestureRecognizers.Add(tappedGesture);
        }
    }
}
