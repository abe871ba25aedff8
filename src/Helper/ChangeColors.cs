/*
 * Colours the main page's navigation bar, looking inside a master-detail page's Detail first;
 * pages of any other kind are left as they are.
 */
using Xamarin.Forms;

namespace Nortabex.Helper
{
    public static class ChangeColors
    {
        public static void ChangeNavbarColors()
        {
            Page page = Application.Current?.MainPage;

            if (page is MasterDetailPage masterDetailPage)
            {
                page = masterDetailPage.Detail;
            }

            if (page is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = Constants.TurquoiseNortabex;
                navigationPage.BarTextColor = Color.White;
            }
        }
    }
}
