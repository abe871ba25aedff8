/*
 * Builds a side menu with one button per MasterPageItem in the master pane, and starts the detail
 * on HomePage. A click creates a fresh page of the item's TargetType through Activator, wraps it
 * in a new NavigationPage as the detail and closes the menu. Every target type needs a public
 * parameterless constructor, or CreateInstance throws on click.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Nortabex
{
    public class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            var items = new List<MasterPageItem>
            {
                new MasterPageItem { Title = Lang.Lang.masterHome, IconSource = "HomeIcon", TargetType = typeof(HomePage) },
                new MasterPageItem { Title = Lang.Lang.masterStats, IconSource = "StatsIcon", TargetType = typeof(StatsPageWithPlot) },
                new MasterPageItem { Title = Lang.Lang.masterTips, IconSource = "TipsIcon", TargetType = typeof(XAML.Tips.TipsCategoriesPage) },
                new MasterPageItem { Title = Lang.Lang.masterGuides, IconSource = "GuidesIcon", TargetType = typeof(XAML.Guides.GuideCategorySelectPage) },
                new MasterPageItem { Title = Lang.Lang.masterSettings, IconSource = "SettingsIcon", TargetType = typeof(SettingsPage) }
            };

            var menu = new StackLayout();
            foreach (var item in items)
            {
                var button = new Button
                {
                    Text = item.Title,
                    ImageSource = item.IconSource
                };
                // Each foreach iteration has its own item variable, so every handler keeps its own
                // target type. A new page is built on each click, so no state carries over between
                // visits.
                button.Clicked += (sender, e) =>
                {
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                    IsPresented = false;
                };
                menu.Children.Add(button);
            }

            Master = new ContentPage
            {
                Title = Lang.Lang.masterAppTitle,
                Content = menu
            };
            Detail = new NavigationPage(new HomePage());
        }
    }
}
