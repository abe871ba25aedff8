/*
 * Shows a web page with a loading spinner above it. The spinner hides after the first navigation
 * result, and a failed load is retried once with the fallback address.
 */
using Nortabex.Helper;
using Xamarin.Forms;

namespace Nortabex.XAML.CustomComponents
{
    public class ProgressWebView : ContentPage
    {
        private readonly string fallbackUrl;
        private readonly ActivityIndicator indicator;
        private readonly WebView webView;
        private string currentUrl;

        public ProgressWebView(string url, string fallbackUrl)
        {
            this.fallbackUrl = fallbackUrl;
            currentUrl = url;

            indicator = new ActivityIndicator { IsRunning = true, IsVisible = true };
            webView = new WebView { VerticalOptions = LayoutOptions.FillAndExpand };
            // The handler is attached before Source is set, so the first navigation's result is
            // seen.
            webView.Navigated += OnNavigated;
            webView.Source = url;

            var stack = new StackLayout();
            stack.Children.Add(indicator);
            stack.Children.Add(webView);
            Content = stack;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ChangeColors.ChangeNavbarColors();
        }

        void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            indicator.IsRunning = false;
            indicator.IsVisible = false;

            // Comparing with currentUrl stops a loop: when the fallback also fails, nothing is
            // retried. If url already equals fallbackUrl, a failure is never retried.
            if (e.Result != WebNavigationResult.Success && currentUrl != fallbackUrl)
            {
                currentUrl = fallbackUrl;
                webView.Source = fallbackUrl;
            }
        }
    }
}
