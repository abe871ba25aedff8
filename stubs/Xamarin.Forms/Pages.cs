// Stand-in for Xamarin.Forms' application, pages and navigation: Application.Current.MainPage,
// NavigationPage with its stack, MasterDetailPage; the page that becomes visible gets OnAppearing.
// Alerts and action sheets are asked of the user through StandIn.Host.Ask.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PopToRootAsync();
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }

        /// <summary>
        /// Only appearing is simulated: no OnDisappearing is called when a page is covered, popped
        /// or replaced, unlike Forms.
        /// </summary>
        protected virtual void OnAppearing()
        {
        }

        /// <summary>This page became visible: it, or the page it shows, appears.</summary>
        public virtual void SendAppearing() => OnAppearing();

        /// <summary>Whether the user sees this page now.</summary>
        public bool IsShown
        {
            get
            {
                Page page = Application.Current?.MainPage;
                while (page != null && page != this)
                {
                    page = page is NavigationPage navigationPage ? navigationPage.CurrentPage
                        : page is MasterDetailPage masterDetailPage ? masterDetailPage.Detail : null;
                }
                return page == this;
            }
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Host.Ask(title, message, new[] { cancel });
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await Host.Ask(title, message, new[] { accept, cancel }) == accept;
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return Host.Ask(title, null, buttons.Concat(new[] { destruction, cancel }).Where(b => b != null).ToArray());
        }
    }

    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value != null)
                    value.Parent = this;
            }
        }

        public override IEnumerable<Element> LogicalChildren => content == null ? Enumerable.Empty<Element>() : new[] { content };
    }

    public class NavigationPage : Page, INavigation
    {
        readonly List<Page> stack = new List<Page>();

        public NavigationPage(Page root)
        {
            Push(root);
        }

        public Color BarBackgroundColor { get; set; }
        public Color BarTextColor { get; set; }

        public Page CurrentPage => stack.Last();

        public override IEnumerable<Element> LogicalChildren => stack;

        public override void SendAppearing() => CurrentPage.SendAppearing();

        void Push(Page page)
        {
            page.Parent = this;
            stack.Add(page);
        }

        public Task PushAsync(Page page)
        {
            Push(page);
            if (IsShown)
                page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (stack.Count == 1)
                return Task.FromResult<Page>(null);
            var page = CurrentPage;
            stack.Remove(page);
            if (IsShown)
                CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        public Task PopToRootAsync()
        {
            stack.RemoveRange(1, stack.Count - 1);
            if (IsShown)
                CurrentPage.SendAppearing();
            return Task.CompletedTask;
        }
    }

    public class MasterDetailPage : Page
    {
        Page master, detail;

        public Page Master
        {
            get { return master; }
            set
            {
                // Any page is taken here, unlike Forms, which throws when the master page has no
                // Title.
                master = value;
                master.Parent = this;
            }
        }

        public Page Detail
        {
            get { return detail; }
            set
            {
                detail = value;
                detail.Parent = this;
                if (IsShown)
                    detail.SendAppearing();
            }
        }

        public bool IsPresented { get; set; }

        public override IEnumerable<Element> LogicalChildren => new[] { master, detail }.Where(p => p != null);

        public override void SendAppearing() => Detail.SendAppearing();
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public class Application : Element
    {
        Page mainPage;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Page MainPage
        {
            get { return mainPage; }
            set
            {
                mainPage = value;
                mainPage.Parent = this;
                mainPage.SendAppearing();
            }
        }
    }

    public enum WebNavigationResult
    {
        Success,
        Failure
    }

    public class WebNavigatedEventArgs : EventArgs
    {
        public WebNavigatedEventArgs(string url, WebNavigationResult result)
        {
            Url = url;
            Result = result;
        }

        public string Url { get; }
        public WebNavigationResult Result { get; }
    }

    /// <summary>Loads its source for real: a file URL from the disk, http through HttpClient (and its proxy setting).</summary>
    public class WebView : View
    {
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        string source;

        public event EventHandler<WebNavigatedEventArgs> Navigated;

        /// <summary>The loaded page's text (null while loading or when it failed).</summary>
        public string Html { get; private set; }

        /// <summary>
        /// Source is a plain string here, whereas in Forms it is a WebViewSource that a string
        /// converts to. Navigating is never raised, only Navigated.
        /// </summary>
        public string Source
        {
            get { return source; }
            set
            {
                source = value;
                Html = null;
                Load(value);
            }
        }

        async void Load(string url)
        {
            WebNavigationResult result;
            try
            {
                var uri = new Uri(url);
                string html = uri.IsFile ? await System.IO.File.ReadAllTextAsync(uri.LocalPath) : await client.GetStringAsync(uri);
                if (url != source)
                    return;
                Html = html;
                result = WebNavigationResult.Success;
            }
            catch (Exception)
            {
                result = WebNavigationResult.Failure;
            }
            if (url == source)
                Navigated?.Invoke(this, new WebNavigatedEventArgs(url, result));
        }
    }
}
