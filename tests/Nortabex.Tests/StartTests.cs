/*
 * Checks start-up navigation through the AppTest harness. With no stored child, the app must run a
 * setup wizard that ends on the home page. With a child present, each menu entry must show its
 * page and close the menu.
 */
using System;
using Nortabex.XAML.ChildAndWashMachine;
using Nortabex.XAML.Guides;
using Nortabex.XAML.Tips;
using Xamarin.Forms;
using Xunit;

namespace Nortabex.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void FirstStartShowsTheWizardThenHome()
        {
            Start();
            Assert.IsType<AddChildNamePage>(Phone.VisiblePage);

            // The wizard enters a name, picks the one-time diaper type and skips the timer step,
            // after which MainPage becomes the application's main page.
            Do($"type {Find("entry:")} Emma");
            Tap("<Next>");
            Tap("<" + Lang.Lang.onetimeAddChildTypeOfDiaperPage + ">");
            Tap("<Next>");
            Tap("<" + Lang.Lang.skipButtonAddChildSelectTimerPage + ">");

            Assert.IsType<MainPage>(Application.Current.MainPage);
            Assert.IsType<HomePage>(Phone.VisiblePage);
            Assert.Contains("Emma", Screen);
            Assert.Contains(Lang.Lang.noTimersToShowChild, Screen);
        }

        [Fact]
        public void EachMenuEntryShowsItsPage()
        {
            AddChild("Emma", new DateTime(2024, 3, 5));
            Start();
            Assert.IsType<HomePage>(Phone.VisiblePage);

            var entries = new (string, Type)[]
            {
                (Lang.Lang.masterStats, typeof(StatsPageWithPlot)),
                (Lang.Lang.masterTips, typeof(TipsCategoriesPage)),
                (Lang.Lang.masterGuides, typeof(GuideCategorySelectPage)),
                (Lang.Lang.masterSettings, typeof(SettingsPage)),
                (Lang.Lang.masterHome, typeof(HomePage))
            };
            // Home comes last, returning to the page shown at start. After each choice the menu
            // must be closed, with IsPresented false.
            foreach (var (entry, page) in entries)
            {
                Menu(entry);
                Assert.IsType(page, Phone.VisiblePage);
                Assert.False(((MasterDetailPage)Application.Current.MainPage).IsPresented);
            }
        }
    }
}
