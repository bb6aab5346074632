/*
 * A WebView that Init must configure before use. Init installs a ChromeClient and a Client,
 * enables JavaScript, DOM storage and file access, and shows a bundled loading page. Page loads
 * publish MvvmCross messages: loading on/off through BackgroundActivityMessage, unless the load
 * goes through SilentLoadUrl, and FullScreenStopMessage on the first page finish after the chrome
 * client hides its custom view. Full-screen state is shared between this view's
 * KeepFullScreenOnUrlChange and the chrome client. Failures in loading are logged through
 * ILogService rather than thrown.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Base;
using System.Linq;
using System.Net;

namespace BrariFen.Mobile.Client.Droid.Control
{
    [Register("BrariFen.Mobile.Client.Droid.Control.HybridWebView")]
    public class HybridWebView : WebView
    {
        public string BaseUrl { get; set; }

        public bool KeepFullScreenOnUrlChange { get; set; }

        public CookieCollection Cookie { get; set; } = new CookieCollection();

        private bool _silent;

        /// <summary>
        /// Static and shared by all instances. Every constructor adds one, so it counts the views
        /// created in the process.
        /// </summary>
        public static int ID;

        /// <summary>
        /// Set when the chrome client hides its custom view, and cleared by the next OnPageFinished
        /// after that one publishes the stop message.
        /// </summary>
        private bool _stopFullScreen;

        [Register(".ctor", "(Landroid/content/Context;)V", "")]
        public HybridWebView(Context context)
            : base(context)
        {
            ID++;
        }

        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
        public HybridWebView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            ID++;
        }

        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
        public HybridWebView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            ID++;
        }

        [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;IZ)V", "")]
        public HybridWebView(Context context, IAttributeSet attrs, int defStyle, bool privateBrowsing)
            : base(context, attrs, defStyle, privateBrowsing)
        {
            ID++;
        }

        /// <summary>
        /// ChromeClient stays null until this runs, and StopFullScreen uses it without a null
        /// check. The loading page is loaded through base.LoadUrl, so BaseUrl and LastCallUrl are
        /// not touched.
        /// </summary>
        public void Init()
        {
            var chromeClient = new ChromeClient();
            SetWebChromeClient(chromeClient);
            this.ChromeClient = chromeClient;

            SetWebViewClient(new Client(this));

            SetInitialScale(1);
            Settings.JavaScriptEnabled = true;
            Settings.JavaScriptCanOpenWindowsAutomatically = true;
            Settings.AllowContentAccess = true;
            Settings.AllowFileAccess = true;
            Settings.CacheMode = CacheModes.Normal;
            Settings.DomStorageEnabled = true;
            Settings.LoadWithOverviewMode = true;
            Settings.UseWideViewPort = true;
            Settings.SetAppCacheEnabled(true);
            Settings.DomStorageEnabled = true;
            Settings.LoadWithOverviewMode = true;
            Settings.SetSupportZoom(false);
            Settings.DisplayZoomControls = false;
            Settings.BuiltInZoomControls = false;

            base.LoadUrl("file:///android_asset/Animation/loading.html");
            ChromeClient.CustomViewHidden += ChromeClient_CustomViewHidden;
        }

        private void ChromeClient_CustomViewHidden(object sender, EventArgs e)
        {
            _stopFullScreen = true;
        }

        public void ShowLoadingPage()
        {
            base.LoadUrl("file:///android_asset/Animation/loading.html");
        }

        public ChromeClient ChromeClient { get; set; }
        public event EventHandler<EventArgs> PageFinished;
        /// <summary>
        /// PageFinished is raised on every call. The full-screen stop message is published at most
        /// once per CustomViewHidden event.
        /// </summary>
        public void OnPageFinished(string url)
        {
            if (PageFinished != null)
                PageFinished(this, EventArgs.Empty);

            if (_stopFullScreen)
            {
                _stopFullScreen = false;
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new FullScreenStopMessage(this));
            }
        }

        /// <summary>
        /// Records the URL as BaseUrl and as UriHelper.LastCallUrl, and clears silent mode before
        /// loading. Any exception, including one from parsing the URL, is logged, and the load that
        /// already started is not undone.
        /// </summary>
        public override void LoadUrl(string url)
        {
            try
            {
                BaseUrl = url;
                _silent = false;
                UriHelper.LastCallUrl = url;
                base.LoadUrl(url);

                if (!string.IsNullOrEmpty(url))
                {
                    // The cookie domain is built from the last two host labels. For example,
                    // "m.shop.example.com" becomes ".example.com", while a one-label host such as
                    // "localhost" is used as is.
                    var uri = new Uri(url);
                    var partToRemove = uri.Host.Split('.');
                    var domain = uri.Host;
                    if (partToRemove.Length >= 2)
                    {
                        domain = "." + partToRemove[partToRemove.Length - 2] + "." + partToRemove[partToRemove.Length - 1];
                    }

                    var cookies = CookieManager.Instance.GetCookie(domain);
                    if (!string.IsNullOrEmpty(cookies))
                    {
                        // A MAppJustLogged cookie is overwritten with an empty quoted value right
                        // after a normal load.
                        if (cookies.Contains("MAppJustLogged="))
                        {
                            CookieManager.Instance.SetCookie(domain, "MAppJustLogged=''");
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Mvx.IoCProvider.Resolve<ILogService>().Error(e);
            }
        }

        /// <summary>
        /// _silent is true only while base.LoadUrl runs, and finally resets it even on failure.
        /// Only loading callbacks that arrive during that call skip the BackgroundActivityMessage.
        /// </summary>
        public void SilentLoadUrl(string url)
        {
            try
            {
                _silent = true;
                UriHelper.LastCallUrl = url;
                base.LoadUrl(url);
            }
            catch (Exception e)
            {
                Mvx.IoCProvider.Resolve<ILogService>().Error(e);
            }
            finally
            {
                _silent = false;
            }
        }

        internal void OnHideLoading()
        {
            if (!_silent)
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        internal void OnShowLoading()
        {
            if (!_silent)
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new BackgroundActivityMessage(this) { IsActive = true });
        }

        /// <summary>
        /// Clears the cache, including disk files, then calls DefaultRestClientFactory.CopyToCM,
        /// and then reloads the current page from script through LoadUrl.
        /// </summary>
        public void ForceReload()
        {
            ClearCache(true);
            DefaultRestClientFactory.CopyToCM();
            LoadUrl("javascript:window.location.reload( true )");
        }

        public bool IsFullScreen
        {
            get
            {
                return ChromeClient != null && ChromeClient.IsFullScreen;
            }
        }

        /// <summary>
        /// Keep is stored both here and on the chrome client. With refreshfullscreen, the page
        /// itself asks for full screen through a silent JavaScript load, so no loading indicator is
        /// published.
        /// </summary>
        public void StartFullScreen(bool keep, bool refreshfullscreen = false)
        {
            KeepFullScreenOnUrlChange = keep;
            if (ChromeClient != null)
            {
                ChromeClient.KeepFullScreenOnUrlChange = keep;
                if (refreshfullscreen)
                {
                    var js = "javascript:var docElm = document.documentElement;docElm.webkitRequestFullScreen();";
                    SilentLoadUrl(js);
                }
            }
        }

        /// <summary>
        /// The flags are cleared at once, but hiding the custom view is queued on the main thread,
        /// so it runs after this method returns.
        /// </summary>
        public void StopFullScreen()
        {
            KeepFullScreenOnUrlChange = false;
            ChromeClient.KeepFullScreenOnUrlChange = false;
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                ChromeClient.HideCustomView();
            });
        }

        public bool CheckIfCanGoBack()
        {
            return this.CanGoBack();
        }
    }
}
