// Stands in for the platform's web view (the browser control inside pages): loads each address it is
// given from this machine only (the local file server or a file), keeps the back/forward history and
// tells the page it navigated, as a browser control does.
using Microsoft.Maui.Handlers;

namespace Stubs
{
    sealed class StandInWebViewHandler : ViewHandler<IWebView, object>, IWebViewDelegate
    {
        static readonly HttpClient sClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        static readonly PropertyMapper<IWebView, StandInWebViewHandler> sMapper = new PropertyMapper<IWebView, StandInWebViewHandler>()
        {
            [nameof(IWebView.Source)] = (handler, view) => view.Source?.Load(handler),
        };

        static readonly CommandMapper<IWebView, StandInWebViewHandler> sCommands = new CommandMapper<IWebView, StandInWebViewHandler>()
        {
            [nameof(IWebView.GoBack)] = (handler, view, arg) => handler.Move(-1, WebNavigationEvent.Back),
            [nameof(IWebView.GoForward)] = (handler, view, arg) => handler.Move(1, WebNavigationEvent.Forward),
            [nameof(IWebView.Reload)] = (handler, view, arg) => handler.Move(0, WebNavigationEvent.Refresh),
        };

        readonly List<string> mHistory = new List<string>();
        int mIndex = -1;

        public StandInWebViewHandler() : base(sMapper, sCommands)
        {
        }

        protected override object CreatePlatformView()
        {
            // Returns a bare object, so there is no platform control behind the view; a real
            // handler creates the platform's web view here.
            return new object();
        }

        public void LoadHtml(string html, string baseUrl)
        {
            // The html text is never used: the page counts as loaded without fetching baseUrl and
            // nothing is rendered, whereas a real web view displays the markup it is given.
            Load(baseUrl ?? "", WebNavigationEvent.NewPage, true);
        }

        public void LoadUrl(string url)
        {
            Load(url, WebNavigationEvent.NewPage, false);
        }

        void Move(int step, WebNavigationEvent navigation)
        {
            int index = mIndex + step;
            if (index >= 0 && index < mHistory.Count)
            {
                mIndex = index;
                Load(mHistory[index], navigation, false);
            }
        }

        async void Load(string url, WebNavigationEvent navigation, bool html)
        {
            IWebView view = VirtualView;
            if (view == null || view.Navigating(navigation, url))
            {
                return;
            }
            bool loaded = html || await Fetch(url);
            if (loaded && navigation == WebNavigationEvent.NewPage)
            {
                mHistory.RemoveRange(mIndex + 1, mHistory.Count - mIndex - 1);
                mHistory.Add(url);
                mIndex = mHistory.Count - 1;
            }
            view.CanGoBack = mIndex > 0;
            view.CanGoForward = mIndex < mHistory.Count - 1;
            WebNavigationResult result = loaded ? WebNavigationResult.Success : WebNavigationResult.Failure;
            PlatformStandIn.Browsed.Add(url + " " + result);
            view.Navigated(navigation, url, result);
        }

        // An address on this machine answers; any other one fails as it would with no outside network.
        static async Task<bool> Fetch(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }
            if (uri.IsFile)
            {
                return File.Exists(uri.LocalPath);
            }
            if (!uri.IsLoopback)
            {
                return false;
            }
            try
            {
                using HttpResponseMessage response = await sClient.GetAsync(uri);
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
