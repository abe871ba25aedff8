/*
 * Lists tip categories, or the tips of one category, as tappable frames. The list page uses the
 * shared tips if they are already loaded; otherwise it subscribes to their change event and starts
 * a load. Tapping a category opens this page for that category. Tapping a tip opens its address in
 * a ProgressWebView, with the tip fallback address as backup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Nortabex.Globals;
using Nortabex.Helper;
using Nortabex.XAML.CustomComponents;
using Nortabex.XAML.Tips.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.Tips
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipsCategoriesPage : ContentPage
    {
        public TipsCategoriesPage()
        {
            InitializeComponent();

            if (TipsSingleton.Instance.Categories == null)
            {
                // The handler is subscribed before the load starts, so the load's change
                // notification can't be missed.
                TipsSingleton.Instance.PropertyChanged += OnTipsLoaded;
                TipsSingleton.Instance.ReloadTips();
            }
            else
            {
                DisplayCategories();
            }
        }

        public TipsCategoriesPage(TipCategory category)
        {
            InitializeComponent();

            Title = category.Name;

            // Tips may be null; Display then shows the no-tips label.
            Display(category.Tips, tip => tip.Name, tip => new ProgressWebView(tip.Url, Lang.Lang.tipFallbackUrl));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ChangeColors.ChangeNavbarColors();
        }

        void OnTipsLoaded(object sender, PropertyChangedEventArgs e)
        {
            // Notifications that arrive while Categories is still null are ignored. After the
            // first real one the handler unsubscribes, so later reloads don't redraw this page.
            if (TipsSingleton.Instance.Categories == null)
            {
                return;
            }

            TipsSingleton.Instance.PropertyChanged -= OnTipsLoaded;
            DisplayCategories();
        }

        void DisplayCategories()
        {
            Display(TipsSingleton.Instance.Categories, category => category.Name, category => new TipsCategoriesPage(category));
        }

        void Display<T>(List<T> items, Func<T, string> name, Func<T, Page> target)
        {
            // The rebuild is posted to the main thread because Display can also be reached from
            // the tips change handler.
            Device.BeginInvokeOnMainThread(() =>
            {
                MainStack.Children.Clear();

                // A null or empty list shows a single centred no-tips label; a failed download,
                // for instance, leaves Categories empty.
                if (items == null || items.Count == 0)
                {
                    MainStack.Children.Add(new Label { Text = Lang.Lang.noTipsAvailable, StyleClass = new[] { "h3TextCenter" } });
                    return;
                }

                foreach (var item in items)
                {
                    var box = new Frame
                    {
                        StyleClass = new[] { "turquoiseFrame" },
                        Content = new Label { Text = name(item), StyleClass = new[] { "h1TextTips" } }
                    };

                    var boxTapGesture = new TapGestureRecognizer();
                    // Each tap builds a fresh target page from the item captured for this frame.
                    boxTapGesture.Tapped += async (sender, e) => await Navigation.PushAsync(target(item));
                    box.GestureRecognizers.Add(boxTapGesture);

                    MainStack.Children.Add(box);
                }
            });
        }
    }
}
