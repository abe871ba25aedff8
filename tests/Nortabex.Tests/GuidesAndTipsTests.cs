using System;
using Nortabex.Globals;
using Nortabex.XAML.CustomComponents;
using Nortabex.XAML.Guides;
using Nortabex.XAML.Tips;
using Xunit;

namespace Nortabex.Tests
{
    public class GuidesAndTipsTests : AppTest
    {
        [Fact]
        public void GuideOpensFromItsCategory()
        {
            AddChild("Emma", new DateTime(2024, 3, 5));
            Start();
            Menu(Lang.Lang.masterGuides);

            Tap("Cloth diapers");
            Tap("Washing");
            Tap("Washing routine");
            Assert.IsType<ProgressWebView>(Phone.VisiblePage);
            Assert.Contains(new Uri(new Device.BaseUrl().Get() + "washing-routine.html").AbsoluteUri + " (loaded: Washing routine)", Screen);

            Do("back");
            Assert.IsType<GuideCategorySelectPage>(Phone.VisiblePage);
            Assert.Contains("Washing routine", Screen);
        }

        const string Tips = "[{\"Name\": \"Cloth\", \"Tips\": [{\"Id\": 1, \"Name\": \"Fold\", \"Url\": \"http://www.nortabex.com/tips/tip1.html\"}]}]";

        [Fact]
        public void NewTipsBannerLeadsToTheTip()
        {
            System.IO.File.WriteAllText(System.IO.Path.Combine(Data, "site", "tips", "tip1.html"), "<html><head><title>Fold it</title></head></html>");
            SetTips(Tips);
            AddChild("Emma", new DateTime(2024, 3, 5));
            Start();

            Tap(Lang.Lang.checkOutNewTipsPrompt);
            Assert.IsType<TipsCategoriesPage>(Phone.VisiblePage);
            Tap("Cloth");
            Tap("Fold");
            Assert.Contains("web: http://www.nortabex.com/tips/tip1.html (loaded: Fold it)", Screen);

            Menu(Lang.Lang.masterHome);
            Assert.DoesNotContain(Lang.Lang.checkOutNewTipsPrompt, Screen);
            SetTips(Tips.Replace("}]}]", "}, {\"Id\": 2, \"Name\": \"Sun\", \"Url\": \"http://www.nortabex.com/tips/tip2.html\"}]}]"));
            Menu(Lang.Lang.masterHome);
            Assert.Contains(Lang.Lang.checkOutNewTipsPrompt, Screen);
        }

        [Fact]
        public void TipsPageSaysThereAreNoneWhenTheHostIsDown()
        {
            AddChild("Emma", new DateTime(2024, 3, 5));
            Start();
            TipsSingleton.Instance.Categories = null;
            Menu(Lang.Lang.masterTips);

            Assert.Contains(Lang.Lang.noTipsAvailable, Screen);
            Assert.False(TipsSingleton.Instance.NewTipsAvailable);
        }
    }
}
