/*
 * Picks the first page at start: blocking on the children query's Result, it opens
 * AddChildNamePage inside a NavigationPage when no child is stored, and MainPage otherwise.
 */
using Nortabex.XAML.ChildAndWashMachine;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            if (DatabaseService.ChildrenDatabase.GetChildrenAsync().Result.Count == 0)
            {
                MainPage = new NavigationPage(new AddChildNamePage(true));
            }
            else
            {
                MainPage = new MainPage();
            }
        }
    }
}
