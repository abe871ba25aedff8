/*
 * Shows one level of the guide category tree as a list of tappable frames. A tap either opens a
 * deeper level or opens a guide. When no category is given, the root comes from AssetsManager's
 * static cache. It is reloaded only when the cache is empty or the installed UI culture differs
 * from the cached culture. Each frame's StyleId holds its index into currCategory.Categories, and
 * the tap handler parses that index back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Nortabex.XAML.Guides.Model;
using Nortabex.XAML.Guides.Assets;
using System.IO;
using Nortabex.XAML.CustomComponents;
using Nortabex.Helper;

namespace Nortabex.XAML.Guides
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuideCategorySelectPage : ContentPage
    {
        /// <summary>
        /// The category whose children are on screen. Tap indices refer to its Categories list, so
        /// it must match the list that DisplayCategories last showed.
        /// </summary>
        GuideCategoryPOCO currCategory;

        public GuideCategorySelectPage() : this(null)
        {
        }

        public GuideCategorySelectPage(GuideCategoryPOCO guideCategory)
        {
            InitializeComponent();

            if (guideCategory == null)  //No category given, load the root categories
            {
                // This is async void, so the constructor returns before loading ends. The frames
                // appear only once DisplayCategories runs.
                InitTaskLoad();

                Title = "";
            }
            else
            {
                currCategory = guideCategory;

                Title = currCategory.Name;

                DisplayCategories(currCategory.Categories);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ChangeColors.ChangeNavbarColors();
        }


        private async void InitTaskLoad()
        {
            //Only reload the guide categories if not loaded yet or the culture was changed
            if (AssetsManager.RootGuideCategory == null || !object.Equals(AssetsManager.AssociatedCulture, CultureInfo.InstalledUICulture))
            {
                currCategory = await AssetsManager.LoadRootGuideCategory();

                // Recorded after loading, so later root pages reuse the cached tree until the
                // culture changes.
                AssetsManager.AssociatedCulture = CultureInfo.InstalledUICulture;
            }
            else
            {
                currCategory = AssetsManager.RootGuideCategory;
            }

            DisplayCategories(currCategory.Categories);
        }

        private void DisplayCategories(List<GuideCategoryPOCO> categories)
        {
            // UI changes are posted to the main thread, because this runs both from the
            // constructor and after the await in InitTaskLoad.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Removes earlier frames, so a repeated call does not list categories twice.
                MainStack.Children.Clear();

                for (int i = 0; i < categories.Count; i++)
                {
                    var category = categories[i];

                    var box = new Frame
                    {
                        StyleClass = new[] { "turquoiseFrame" }
                    };
                    
                    var bottomStackInner = new Grid();    //Grid to display category image, name and icon
                    bottomStackInner.ColumnDefinitions.Add(new ColumnDefinition());
                    bottomStackInner.ColumnDefinitions.Add(new ColumnDefinition());
                    bottomStackInner.ColumnDefinitions.Add(new ColumnDefinition());

                    // Column 0 fits the optional image, column 1 takes the remaining width for the
                    // name, and column 2 is a fixed 13 units for the arrow icon.
                    bottomStackInner.ColumnDefinitions[0].Width = GridLength.Auto;
                    bottomStackInner.ColumnDefinitions[1].Width = GridLength.Star;
                    bottomStackInner.ColumnDefinitions[2].Width = 13;

                    var boxTapGesture = new TapGestureRecognizer
                    {
                        NumberOfTapsRequired = 1
                    };
                    boxTapGesture.Tapped += OnCategorySelected;
                    // Stores the loop index as text, so OnCategorySelected can map the frame back
                    // to its category. For example, the third frame gets "2".
                    box.StyleId = i.ToString();
                    box.GestureRecognizers.Add(boxTapGesture);
                    
                    var icon = new Image
                    {
                        Source = "NextIcon"
                    };
                    var bottomLabel = new Label
                    {
                        Text = category.Name,
                        StyleClass = new[] { "h1TextTips" }
                    };
                    var image = new Image();

                    // Without an image, the Image is still added to column 0, but it has no source
                    // and no width request.
                    if (category.Image != null)
                    {
                        image.Source = category.Image;
                        image.WidthRequest = 26;
                    }


                    bottomStackInner.Children.Add(image, 0, 0);
                    bottomStackInner.Children.Add(bottomLabel, 1, 0);
                    bottomStackInner.Children.Add(icon, 2, 0);

                    box.Content = bottomStackInner;


                    MainStack.Children.Add(box);
                }
            });
        }


        void OnCategorySelected(object sender, EventArgs e)
        {
            // Reads back the index written in DisplayCategories and uses it on the same list that
            // was displayed.
            int index = int.Parse((sender as Frame).StyleId);

            GuideCategoryPOCO category = currCategory.Categories[index];

            // A category without a Guide is treated as a branch: a new page lists its children.
            if (category.Guide == null)
            {
                Navigation.PushAsync(new GuideCategorySelectPage(category));
                return;
            }

            // The platform base URL is joined with the guide's relative Source. The same combined
            // path is passed as both arguments.
            string baseUrl = DependencyService.Get<IBaseUrl>().Get();

            Navigation.PushAsync(new ProgressWebView(Path.Combine(baseUrl, category.Guide.Source), Path.Combine(baseUrl, category.Guide.Source)));
        }
    }
}
