using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Java.Net;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using System;
using System.Threading.Tasks;
using AUri = Android.Net.Uri;
using SaveAsType = Android.OS.Environment;
using BrariFen.Mobile.Client.Core;
using BrariFen.Mobile.Client.Core.Service;
using Debug = System.Diagnostics.Debug;
using Android.Views;
using BrariFen.Mobile.Client.Droid.Platform;
using Xamarin.Essentials;
using Android.App;
using Android.Net.Http;

namespace BrariFen.Mobile.Client.Droid.Control
{
    /// <summary>
    /// A WebViewClient for a HybridWebView. It tracks page start and finish to show and hide the
    /// loading indicator, tells redirects apart from new loads, and turns failed main-page loads
    /// into network status messages after a network check. It also copies Set-Cookie headers of
    /// main GET requests into the hybrid and routes navigation through a domain filter and request
    /// interceptor. The hybrid is held weakly, so each callback checks TryGetTarget and skips its
    /// work when the view is gone. A main request is one with the same host and path as the
    /// hybrid's BaseUrl and an HTML or unknown MIME type. Services are resolved from the MvvmCross
    /// IoC container when needed.
    /// </summary>
    public class Client : WebViewClient
    {
        /// <summary>
        /// A weak reference stops the client from keeping the hybrid alive. It stays null when the
        /// parameterless constructor is used.
        /// </summary>
        protected readonly WeakReference<HybridWebView> WebHybrid;

        /// <summary>
        /// redirect is set when a navigation starts while a load is still pending. loadingFinished
        /// is false between a start or override and the matching finish.
        /// </summary>
        bool redirect;
        bool loadingFinished = true;
        /// <summary>
        /// Tick timestamps of the last page start and the last completed finish.
        /// </summary>
        long lastpagestart, now;

        private IDomainFilter _domainFilter;
        public Client()
        {

        }
        public Client(HybridWebView webHybrid) : this()
        {
            WebHybrid = new WeakReference<HybridWebView>(webHybrid);
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            try
            {
                // When an override arrives during a pending load, redirect is set. The next
                // OnPageFinished only clears redirect and leaves the loader showing, and the
                // finish after that hides it.
                if (!redirect) { loadingFinished = true; }
                if (loadingFinished && !redirect)
                {
                    now = DateTime.Now.Ticks;

                    RemoveLoading(view);

                }
                else { redirect = false; }

                if (WebHybrid != null && WebHybrid.TryGetTarget(out var hybrid))
                {
                    if (!String.IsNullOrEmpty(hybrid.BaseUrl) && !url.Contains("javascript", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var firstUrl = new Uri(hybrid.BaseUrl);
                    var secondUrl = new Uri(url);
                        if (Uri.Compare(firstUrl, secondUrl, UriComponents.Host | UriComponents.Path, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0 && !hybrid.ChromeClient.KeepFullScreenOnUrlChange)
                        {
                            hybrid.ChromeClient.OnHideCustomView();
                        }
                    }
                    hybrid.OnPageFinished(url);
                }

            }

            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a bad URL cannot break the WebView
                // callback.
                Mvx.IoCProvider.Resolve<ILogService>().Error(ex);
            }


        }


        public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError error)
        {
            base.OnReceivedError(view, request, error);
            // Only main requests lead to status messages, so failing images or scripts are
            // ignored.
            if (IsMainRequest(request))
            {

                var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                // For lookup, connect and file-not-found errors, a network check decides the
                // message: Offline, or Outage with its URL. Any other result publishes nothing.
                if (error.ErrorCode == ClientError.FileNotFound || error.ErrorCode == ClientError.HostLookup || error.ErrorCode == ClientError.Connect)
                {
                    {
                        var ns = Mvx.IoCProvider.Resolve<INetworkService>();

                        // The check runs as a background task that is not awaited, so the WebView
                        // callback returns at once.
                        _ = Task.Factory.StartNew(async () =>
                            {
                                var res = await ns.Check();
                                if (res.Status == NetworkServiceStatus.Offline)
                                {
                                    messenger.Publish(new NetworkStatusMessage(this, res.Status));
                                }
                                else if (res.Status == NetworkServiceStatus.Outage)
                                {
                                    messenger.Publish(new NetworkStatusMessage(this, res.Status, res.Url));
                                }
                            });
                    }
                }
                else
                {
                    // Other error codes publish Offline directly, but only for main-frame GET
                    // loads.
                    var isGet = "GET".Equals(request.Method, StringComparison.OrdinalIgnoreCase);
                    if (request.IsForMainFrame && isGet)
                        messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Offline));
                }

            }
        }
        public override void OnReceivedHttpError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
            base.OnReceivedHttpError(view, request, errorResponse);

            var isGet = "GET".Equals(request.Method, StringComparison.OrdinalIgnoreCase);
            // Only failing statuses such as 404 or 500 on main-frame GET main requests trigger a
            // check. The check maps Error, Offline and Outage to messages, and any other status
            // publishes nothing.
            if (errorResponse.StatusCode >= 400 && request.IsForMainFrame && isGet && IsMainRequest(request))
            {


                var ns = Mvx.IoCProvider.Resolve<INetworkService>();
                var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                _ = Task.Factory.StartNew(async () =>
                    {
                        var res = await ns.Check();

                        if (res.Status == NetworkServiceStatus.Error)
                        {
                            messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Error));

                        }
                        else if (res.Status == NetworkServiceStatus.Offline)
                        {
                            messenger.Publish(new NetworkStatusMessage(this, res.Status));
                        }
                        else if (res.Status == NetworkServiceStatus.Outage)
                        {
                            messenger.Publish(new NetworkStatusMessage(this, res.Status, res.Url));
                        }
                    });

            }
        }

        private void RemoveLoading(Android.Webkit.WebView view)
        {
            if (WebHybrid != null && WebHybrid.TryGetTarget(out var hybrid))
            {
                hybrid.OnHideLoading();
            }
        }
        private void ShowLoading(Android.Webkit.WebView view)
        {
            if (WebHybrid != null && WebHybrid.TryGetTarget(out var hybrid))
            {
                hybrid.OnShowLoading();
            }
        }


        public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
        {
            // Clearing the flag here makes an override that arrives before OnPageFinished count as
            // a redirect.
            loadingFinished = false;
            lastpagestart = DateTime.Now.Ticks;
            ShowLoading(view);
            base.OnPageStarted(view, url, favicon);
        }

        /// <summary>
        /// Every path returns null, so the WebView always performs the load itself. Main http and
        /// https GET requests first pass through executeRequest to collect cookies, and exceptions
        /// are logged before null is returned.
        /// </summary>
        public override WebResourceResponse ShouldInterceptRequest(Android.Webkit.WebView view, IWebResourceRequest request)
        {

            try
            {
                if (request != null && request.Url != null && !String.IsNullOrEmpty(request.Method) &&
                request.Method.Equals("get", StringComparison.InvariantCultureIgnoreCase))
                {


                    bool isMain = IsMainRequest(request);
                    var scheme = request.Url.Scheme.Trim();
                    if (!string.IsNullOrEmpty(scheme) && isMain)
                    {
                        if (scheme.Equals("http", StringComparison.InvariantCultureIgnoreCase) ||
                       scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return executeRequest(request.Url.ToString());
                        }
                    }

                }
                return null;
            }
            catch (Exception e)
            {
                Mvx.IoCProvider.Resolve<ILogService>().Error(e);
                return null;
            }


        }

        /// <summary>
        /// Opens its own Java connection to the URL, so the page is requested in addition to the
        /// WebView's load. Reading HeaderFields gets the response headers, and each Set-Cookie
        /// value is converted with ToCookie and added to the hybrid's cookies. Without such
        /// headers, or on URL or I/O errors, nothing is stored.
        /// </summary>
        private WebResourceResponse executeRequest(string url)
        {
            URLConnection urlConnection = null;
            try
            {
                var javaUrl = new Java.Net.URL(url);

                urlConnection = javaUrl.OpenConnection();
                if (!urlConnection.HeaderFields.ContainsKey("Set-Cookie"))
                {
                    return null;
                }
                var headerFields = urlConnection.HeaderFields["Set-Cookie"];
                if (headerFields != null && WebHybrid != null && WebHybrid.TryGetTarget(out var hybrid))
                {
                    var cookies = new System.Net.CookieCollection();
                    foreach (var setCookieHeader in headerFields)
                    {
                        cookies.Add(setCookieHeader.ToCookie());
                    }

                    hybrid.Cookie.Add(cookies);

                }
                return null;


            }
            catch (MalformedURLException e)
            {
                e.PrintStackTrace();
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
            }

            return null;
        }

        private bool IsMainRequest(IWebResourceRequest request)
        {
            var isMain = true;
            if (WebHybrid != null && WebHybrid.TryGetTarget(out var hybrid) && !String.IsNullOrEmpty(hybrid.BaseUrl))
            {
                var firstUrl = new Uri(hybrid.BaseUrl);
                var secondUrl = new Uri(request.Url.ToString());
                if (Uri.Compare(firstUrl, secondUrl, UriComponents.Host | UriComponents.Path, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    isMain = false;
                }

            }
            if (isMain)
            {
                String extension = MimeTypeMap.GetFileExtensionFromUrl(request.Url.ToString());
                String mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
                // A URL without an extension gives a null MIME type and stays main. A ".css" URL
                // maps to text/css, which has no "html" in it, so it is not main.
                isMain = (mimeType is null || mimeType.Contains("html", StringComparison.InvariantCultureIgnoreCase)) ? isMain : false;
            }
            return isMain;
        }
        /// <summary>
        /// Returning true stops the WebView from loading the URL itself. The domain filter may
        /// rewrite the URL first, and modified reports whether it did.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {

            var modified = DomainFilter.ModifyUrl(request?.Url?.ToString(), out var newUrl);

            if (!loadingFinished)
            {
                redirect = true;
            }

            loadingFinished = false;

            // A null result becomes an empty string, which is not a network URL and so goes to the
            // interceptor branch.
            if (newUrl == null)
            {
                newUrl = string.Empty;
            }

            // For network URLs, filtered domains open in the external browser. A rewritten URL is
            // loaded explicitly in the hybrid, and otherwise the base class decides.
            if (Android.Webkit.URLUtil.IsNetworkUrl(newUrl))
            {
                // As WebView is freezing on listening through http://whoscored.com/Live links, we opening them in external browser.
                if (DomainFilter.CheckDomain(newUrl))
                {
                    DomainFilter.OpenInBrowser(newUrl);
                    return true;
                }
                else
                {
                    if (modified && WebHybrid != null && WebHybrid.TryGetTarget(out var hybrid))
                    {
                        hybrid.LoadUrl(newUrl);
                        return true;
                    }
                    return base.ShouldOverrideUrlLoading(view, newUrl);
                }
            }
            else
            {
                // Non-network URLs go to IRequestInterceptor. Continue defers to the base class,
                // Handled consumes the navigation, and any other action loads the interceptor's
                // URL in the hybrid when it is still alive.
                var interceptRes = Mvx.IoCProvider.Resolve<IRequestInterceptor>().ShouldIntercept(newUrl);

                if (interceptRes.Action == ShouldInterceptResult.ResultAction.Continue)
                {
                    return base.ShouldOverrideUrlLoading(view, newUrl);
                }
                else if (interceptRes.Action == ShouldInterceptResult.ResultAction.Handled)
                {
                    return true;
                }
                else if (WebHybrid != null && WebHybrid.TryGetTarget(out var hybrid))
                {
                    hybrid.LoadUrl(interceptRes.Url);
                    return true;

                }
                else
                {
                    base.ShouldOverrideUrlLoading(view, newUrl);
                    return base.ShouldOverrideUrlLoading(view, request);
                }

            }


        }

        /// <summary>
        /// Every SSL error cancels the load. Only the primary error code is traced.
        /// </summary>
        public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, SslError error)
        {
            Mvx.IoCProvider.Resolve<IMvxLog>().Trace("SSl ERROR: " + error.PrimaryError);
            handler.Cancel();
        }

        /// <summary>
        /// Resolved from IoC on first use and cached afterwards.
        /// </summary>
        IDomainFilter DomainFilter
        {
            get
            {
                _domainFilter = _domainFilter ?? Mvx.IoCProvider.Resolve<IDomainFilter>();
                return _domainFilter;
            }
        }

        public override void DoUpdateVisitedHistory(Android.Webkit.WebView view, string url, bool isReload)
        {
            base.DoUpdateVisitedHistory(view, url, isReload);
            // This applies only when the hybrid keeps full screen across URL changes and has a
            // BaseUrl. A script then asks the document element to enter full screen on each
            // history update except about:blank.
            if (WebHybrid != null && WebHybrid.TryGetTarget(out var hybrid) && !string.IsNullOrEmpty(hybrid.BaseUrl) && hybrid.KeepFullScreenOnUrlChange && !"about:blank".Equals(url, StringComparison.OrdinalIgnoreCase))
            {
                //We're assuming user interacted with any element on the page OR playback is progressing automatically. 
                //In both cases content on the page is visible. As WebView will exit fullscreen per https://developer.chrome.com/blog/fullscreen-UX
                //we're going to trigger this programmatically (as WebView.Video.FullscreenPlayer.enterFullscreen() is protected & inaccessible so far)
                string requestFullscreen = "javascript:var docElm = document.documentElement;docElm.webkitRequestFullScreen();";
                hybrid.SilentLoadUrl(requestFullscreen);
            }
        }
    }
}
