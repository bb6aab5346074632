// Android stand-in (plain replacement for Mono.Android, which can't be had here): Android.Webkit. The WebView records what it loads and the scripts it is given, fetches http(s) pages (sharing CookieManager's cookies) and calls its clients as Android does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit;

[AttributeUsage(AttributeTargets.Method)]
public sealed class JavascriptInterfaceAttribute : Attribute { }

public interface IValueCallback
{
    void OnReceiveValue(Java.Lang.Object value);
}

public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }

public enum ClientError
{
    Unknown = -1, HostLookup = -2, Connect = -6, Io = -7, Timeout = -8, RedirectLoop = -9, UnsupportedScheme = -10, FailedSslHandshake = -11, FileNotFound = -14,
}

public class WebSettings : Java.Lang.Object
{
    internal WebSettings() { }
    public bool JavaScriptEnabled { get; set; }
    public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
    public bool AllowContentAccess { get; set; } = true;
    public bool AllowFileAccess { get; set; }
    public bool DomStorageEnabled { get; set; }
    public bool LoadWithOverviewMode { get; set; }
    public bool UseWideViewPort { get; set; }
    public bool DisplayZoomControls { get; set; } = true;
    public bool BuiltInZoomControls { get; set; }
    public CacheModes CacheMode { get; set; } = CacheModes.Default;
    public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 13) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0.0.0 Mobile Safari/537.36";
    public bool AppCacheEnabled { get; private set; }
    public bool SupportZoomEnabled { get; private set; } = true;
    public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;
    public void SetSupportZoom(bool support) => SupportZoomEnabled = support;
}

public interface IWebResourceRequest
{
    Android.Net.Uri Url { get; }
    bool IsForMainFrame { get; }
    bool IsRedirect { get; }
    bool HasGesture { get; }
    string Method { get; }
    IDictionary<string, string> RequestHeaders { get; }
}

internal sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
{
    public WebResourceRequest(string url, bool hasGesture, bool isRedirect) { Url = Android.Net.Uri.Parse(url); HasGesture = hasGesture; IsRedirect = isRedirect; }
    public Android.Net.Uri Url { get; }
    public bool IsForMainFrame => true;
    public bool IsRedirect { get; }
    public bool HasGesture { get; }
    public string Method => "GET";
    public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
}

public class WebResourceError : Java.Lang.Object
{
    public WebResourceError(ClientError errorCode, string description) { ErrorCode = errorCode; Description = description; }
    public ClientError ErrorCode { get; }
    public string Description { get; }
}

public class WebResourceResponse : Java.Lang.Object
{
    public WebResourceResponse(string mimeType, string encoding, Stream data) : this(mimeType, encoding, 200, "OK", null, data) { }
    public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, Stream data)
    { MimeType = mimeType; Encoding = encoding; StatusCode = statusCode; ReasonPhrase = reasonPhrase; ResponseHeaders = responseHeaders; Data = data; }
    public string MimeType { get; }
    public string Encoding { get; }
    public int StatusCode { get; }
    public string ReasonPhrase { get; }
    public IDictionary<string, string> ResponseHeaders { get; }
    public Stream Data { get; }
}

public class SslErrorHandler : Java.Lang.Object
{
    internal bool Proceeded;
    public void Cancel() => Proceeded = false;
    public void Proceed() => Proceeded = true;
}

public sealed class GeolocationPermissions : Java.Lang.Object
{
    GeolocationPermissions() { }
    public interface ICallback { void Invoke(string origin, bool allow, bool retain); }
}

public class WebBackForwardList : Java.Lang.Object
{
    internal WebBackForwardList(int currentIndex, int size) { CurrentIndex = currentIndex; Size = size; }
    public int CurrentIndex { get; }
    public int Size { get; }
}

public class WebViewClient : Java.Lang.Object
{
    public WebViewClient() { }
    protected WebViewClient(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
    public virtual void OnPageFinished(WebView view, string url) { }
    public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
    public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
    public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error) => handler.Cancel();
    public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;
    public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
    [Obsolete] public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    public virtual void DoUpdateVisitedHistory(WebView view, string url, bool isReload) { }
}

public class WebChromeClient : Java.Lang.Object
{
    public WebChromeClient() { }
    protected WebChromeClient(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
    public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }
    public virtual void OnHideCustomView() { }
    public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

    public interface ICustomViewCallback { void OnCustomViewHidden(); }

    public abstract class FileChooserParams : Java.Lang.Object
    {
        public abstract string[] GetAcceptTypes();
        public abstract bool IsCaptureEnabled { get; }
        public abstract Intent CreateIntent();
        public static Android.Net.Uri[] ParseResult(int resultCode, Intent data) => resultCode == -1 && data?.Data != null ? new[] { data.Data } : null;
    }
}

// Records what it loads (LoadedUrls, Url, history) and the scripts it is given (Scripts: EvaluateJavascript and "javascript:" URLs). Loading an http(s) page asks ShouldInterceptRequest, fetches it (GET, cookies from and to CookieManager; redirects go through ShouldOverrideUrlLoading), then calls OnPageStarted, OnReceivedError/OnReceivedHttpError, DoUpdateVisitedHistory and OnPageFinished. FollowLink is a link followed on the page.
public class WebView : ViewGroup
{
    static readonly HttpClient Strict = MakeClient(false), Lax = MakeClient(true);
    static readonly WebViewClient DefaultClient = new WebViewClient();
    readonly List<string> _history = new List<string>();
    int _index = -1;

    public WebView(Context c) : this(c, null, 0, 0) { }
    public WebView(Context c, IAttributeSet a) : this(c, a, 0, 0) { }
    public WebView(Context c, IAttributeSet a, int s) : this(c, a, s, 0) { }
    public WebView(Context c, IAttributeSet a, int s, bool privateBrowsing) : this(c, a, s, 0) { }
    public WebView(Context c, IAttributeSet a, int s, int r) : base(c, a, s, r) { }
    protected WebView(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    public WebSettings Settings { get; } = new WebSettings();
    public WebViewClient WebViewClient { get; private set; }
    public WebChromeClient WebChromeClient { get; private set; }
    public string Url { get; private set; }
    public int Progress { get; private set; }
    public bool IsPaused { get; private set; }
    public int InitialScale { get; private set; }
    // Every page URL loaded (javascript: URLs excluded), in order.
    public readonly List<string> LoadedUrls = new List<string>();
    // Every script run: EvaluateJavascript's, and the body of "javascript:" URLs.
    public readonly List<string> Scripts = new List<string>();
    // The objects given to AddJavascriptInterface, by name.
    public readonly Dictionary<string, Java.Lang.Object> JavascriptInterfaces = new Dictionary<string, Java.Lang.Object>();
    public static bool WebContentsDebuggingEnabled { get; private set; }

    public static void SetWebContentsDebuggingEnabled(bool enabled) => WebContentsDebuggingEnabled = enabled;
    public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
    public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

    // The view that shows the page's element in full screen (a video), from EnterFullScreen until the app calls the callback's OnCustomViewHidden.
    public View FullScreenView { get; private set; }

    // The page's video goes full screen: the chrome client is handed the view that shows it.
    public void EnterFullScreen()
    {
        var view = new Android.Widget.FrameLayout(Context);
        FullScreenView = view;
        WebChromeClient?.OnShowCustomView(view, new CustomViewCallback(() => { if (FullScreenView == view) FullScreenView = null; }));
    }

    // The page leaves full screen.
    public void ExitFullScreen()
    {
        if (FullScreenView != null) WebChromeClient?.OnHideCustomView();
    }

    sealed class CustomViewCallback : Java.Lang.Object, WebChromeClient.ICustomViewCallback
    {
        readonly Action _hidden;
        internal CustomViewCallback(Action hidden) { _hidden = hidden; }
        public void OnCustomViewHidden() => _hidden();
    }
    public void SetInitialScale(int scaleInPercent) => InitialScale = scaleInPercent;
    /// <summary>
    /// In this stub a registered object is only stored in JavascriptInterfaces; no page script can
    /// call its methods, whereas Android exposes it to the page's JavaScript under that name.
    /// </summary>
    public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { lock (JavascriptInterfaces) JavascriptInterfaces[interfaceName] = obj; }
    public void RemoveJavascriptInterface(string name) { lock (JavascriptInterfaces) JavascriptInterfaces.Remove(name); }

    /// <summary>
    /// Unlike Android, where LoadUrl returns at once and the client callbacks follow later on the
    /// UI thread, this stub fetches the page synchronously on the calling thread. Every
    /// WebViewClient callback has already run by the time it returns, and no page content is parsed
    /// or rendered.
    /// </summary>
    public virtual void LoadUrl(string url) => Navigate(url, true, false, false);

    /// <summary>
    /// Unlike Android's WebView, which runs the script in the page and passes its result to the
    /// callback as a JSON string, this stub only records the script in Scripts and always hands the
    /// callback the literal "null".
    /// </summary>
    public void EvaluateJavascript(string script, IValueCallback resultCallback)
    {
        lock (Scripts) Scripts.Add(script);
        resultCallback?.OnReceiveValue(new Java.Lang.String("null"));
    }

    // A link on the page is followed: ShouldOverrideUrlLoading is asked first; the page loads only if it returns false. True if loaded here.
    public bool FollowLink(string url)
    {
        if (WebViewClient == null) { Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url))); return false; }
        if (WebViewClient.ShouldOverrideUrlLoading(this, new WebResourceRequest(url, true, false))) return false;
        Navigate(url, true, false, true);
        return true;
    }

    public bool CanGoBack() => _index > 0;
    public void GoBack() { if (CanGoBack()) Navigate(_history[--_index], false, false, false); }
    public void Reload() { if (Url != null) Navigate(Url, false, true, false); }
    /// <summary>
    /// The empty body here clears nothing, and the argument is ignored; Android's ClearCache
    /// empties the WebView's resource cache, and its disk files too when the argument is true.
    /// </summary>
    public void ClearCache(bool includeDiskFiles) { }
    public void OnPause() => IsPaused = true;
    public void OnResume() => IsPaused = false;

    const string StateKey = "WEBVIEW_CHROMIUM_STATE";
    public WebBackForwardList SaveState(Bundle outState)
    {
        if (outState == null || _index < 0) return null;
        outState.PutStringArray(StateKey, _history.ToArray());
        outState.PutInt(StateKey + ".index", _index);
        return new WebBackForwardList(_index, _history.Count);
    }

    public WebBackForwardList RestoreState(Bundle inState)
    {
        var h = inState?.GetStringArray(StateKey);
        if (h == null || h.Length == 0) return null;
        _history.Clear();
        _history.AddRange(h);
        _index = Math.Min(inState.GetInt(StateKey + ".index", h.Length - 1), h.Length - 1);
        Navigate(_history[_index], false, false, false);
        return new WebBackForwardList(_index, _history.Count);
    }

    void Navigate(string url, bool push, bool isReload, bool hasGesture)
    {
        if (url == null) return;
        // A "javascript:" URL is only recorded here, and its code never runs, whereas Android runs
        // it in the current page. The 11 characters removed are the length of the "javascript:"
        // prefix.
        if (url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) { lock (Scripts) Scripts.Add(url.Substring(11)); return; }
        if (url.Length == 0) return;
        lock (LoadedUrls) LoadedUrls.Add(url);
        var client = WebViewClient ?? DefaultClient;
        IWebResourceRequest req = new WebResourceRequest(url, hasGesture, false);
        WebResourceError error = null;
        WebResourceResponse httpError = null;
        var final = url;
        var scheme = Android.Net.Uri.Parse(url).Scheme?.ToLowerInvariant();
        if (scheme == "http" || scheme == "https")
        {
            bool stopped;
            (final, req, error, httpError, stopped) = Fetch(url, client, hasGesture);
            if (stopped) return;
        }
        else if (scheme == "file")
        {
            if (!File.Exists(LocalPath(url))) error = new WebResourceError(ClientError.FileNotFound, "net::ERR_FILE_NOT_FOUND");
        }
        else if (scheme != "about" && scheme != "data")
            error = new WebResourceError(ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME");

        Url = final;
        if (push)
        {
            if (_index < _history.Count - 1) _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(final);
            _index = _history.Count - 1;
        }
        else if (_index >= 0) _history[_index] = final;
        Progress = 10;
        client.OnPageStarted(this, final, null);
        if (error != null) client.OnReceivedError(this, req, error);
        if (httpError != null) client.OnReceivedHttpError(this, req, httpError);
        client.DoUpdateVisitedHistory(this, final, isReload);
        Progress = 100;
        client.OnPageFinished(this, final);
    }

    static string LocalPath(string fileUrl)
    {
        var path = System.Uri.UnescapeDataString(fileUrl.Substring("file://".Length).Split('?', '#')[0]);
        const string asset = "/android_asset/";
        return path.StartsWith(asset) ? System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", path.Substring(asset.Length)) : path;
    }

    static HttpClient MakeClient(bool acceptAnyCertificate)
    {
        var h = new SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false, ConnectTimeout = TimeSpan.FromSeconds(5) };
        if (acceptAnyCertificate) h.SslOptions.RemoteCertificateValidationCallback = (a, b, c, d) => true;
        return new HttpClient(h) { Timeout = TimeSpan.FromSeconds(20) };
    }

    HttpResponseMessage Send(string url, HttpClient http)
    {
        var msg = new HttpRequestMessage(HttpMethod.Get, url);
        msg.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
        msg.Headers.TryAddWithoutValidation("Accept", "text/html,application/xhtml+xml,*/*");
        var cookie = CookieManager.Instance.GetCookie(url);
        if (!string.IsNullOrEmpty(cookie)) msg.Headers.TryAddWithoutValidation("Cookie", cookie);
        return http.SendAsync(msg).GetAwaiter().GetResult();
    }

    (string, IWebResourceRequest, WebResourceError, WebResourceResponse, bool) Fetch(string url, WebViewClient client, bool hasGesture)
    {
        var current = url;
        for (int hop = 0; hop < 10; hop++)
        {
            var req = new WebResourceRequest(current, hasGesture, hop > 0);
            var intercepted = client.ShouldInterceptRequest(this, req);
            if (intercepted != null) return (current, req, null, intercepted.StatusCode >= 400 ? intercepted : null, false);
            HttpResponseMessage resp;
            try
            {
                try { resp = Send(current, Strict); }
                catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.SecureConnectionError)
                {
                    var handler = new SslErrorHandler();
                    client.OnReceivedSslError(this, handler, new SslError(SslErrorType.Untrusted, current));
                    if (!handler.Proceeded) return (current, req, null, null, true);
                    resp = Send(current, Lax);
                }
            }
            catch (HttpRequestException e)
            {
                var code = e.HttpRequestError switch { HttpRequestError.NameResolutionError => ClientError.HostLookup, HttpRequestError.ConnectionError => ClientError.Connect, _ => ClientError.Io };
                return (current, req, new WebResourceError(code, e.Message), null, false);
            }
            catch (TaskCanceledException e)
            {
                return (current, req, new WebResourceError(ClientError.Timeout, e.Message), null, false);
            }
            using (resp)
            {
                if (resp.Headers.TryGetValues("Set-Cookie", out var setCookies))
                    foreach (var c in setCookies) CookieManager.Instance.SetCookie(current, c);
                int status = (int)resp.StatusCode;
                if (status >= 300 && status < 400 && resp.Headers.Location != null)
                {
                    var next = new System.Uri(new System.Uri(current), resp.Headers.Location).ToString();
                    if (client.ShouldOverrideUrlLoading(this, new WebResourceRequest(next, hasGesture, true))) return (current, req, null, null, true);
                    current = next;
                    continue;
                }
                if (status >= 400)
                {
                    var headers = resp.Headers.Concat(resp.Content.Headers).GroupBy(h => h.Key).ToDictionary(g => g.Key, g => string.Join(", ", g.SelectMany(x => x.Value)));
                    return (current, req, null, new WebResourceResponse(resp.Content.Headers.ContentType?.MediaType, resp.Content.Headers.ContentType?.CharSet, status, resp.ReasonPhrase, headers, null), false);
                }
                return (current, req, null, null, false);
            }
        }
        return (current, new WebResourceRequest(current, hasGesture, true), new WebResourceError(ClientError.RedirectLoop, "net::ERR_TOO_MANY_REDIRECTS"), null, false);
    }
}

// The web view's cookie jar: cookies kept per host (or per Domain attribute) and path.
public class CookieManager : Java.Lang.Object
{
    sealed class Entry
    {
        public string Name, Value, Domain, Path;
        public bool HostOnly;
        public DateTime? Expires;
    }

    readonly List<Entry> _cookies = new List<Entry>();
    bool _accept = true;
    CookieManager() { }
    public static CookieManager Instance { get; } = new CookieManager();

    public bool AcceptCookie() => _accept;
    public void SetAcceptCookie(bool accept) => _accept = accept;
    public bool HasCookies() { lock (_cookies) return _cookies.Count > 0; }
    /// <summary>
    /// The empty body here writes nothing anywhere. Cookies live only in this process's memory and
    /// are gone when it ends, whereas Android's Flush writes them to persistent storage.
    /// </summary>
    public void Flush() { }

    static (string Host, string Path) Split(string url)
    {
        var s = url ?? "";
        int i = s.IndexOf("://", StringComparison.Ordinal);
        if (i >= 0) s = s.Substring(i + 3);
        int end = s.IndexOfAny(new[] { '/', '?', '#' });
        var hostPort = end < 0 ? s : s.Substring(0, end);
        var path = end < 0 || s[end] != '/' ? "/" : s.Substring(end).Split('?', '#')[0];
        int at = hostPort.LastIndexOf('@');
        if (at >= 0) hostPort = hostPort.Substring(at + 1);
        int colon = hostPort.IndexOf(':');
        if (colon >= 0) hostPort = hostPort.Substring(0, colon);
        return (hostPort.TrimStart('.').ToLowerInvariant(), path);
    }

    public void SetCookie(string url, string value) => SetCookie(url, value, null);

    public void SetCookie(string url, string value, IValueCallback callback)
    {
        bool ok = _accept && Store(url, value);
        callback?.OnReceiveValue(ok);
    }

    bool Store(string url, string value)
    {
        var (host, _) = Split(url);
        var parts = (value ?? "").Split(';');
        var nv = parts[0].Split(new[] { '=' }, 2);
        var e = new Entry { Name = nv[0].Trim(), Value = nv.Length > 1 ? nv[1].Trim() : "", Domain = host, Path = "/", HostOnly = true };
        bool expired = false;
        foreach (var p in parts.Skip(1))
        {
            var kv = p.Split(new[] { '=' }, 2);
            var k = kv[0].Trim().ToLowerInvariant();
            var v = kv.Length > 1 ? kv[1].Trim() : "";
            if (k == "domain" && v.Length > 0)
            {
                var d = v.TrimStart('.').ToLowerInvariant();
                if (host != d && !host.EndsWith("." + d)) return false;
                e.Domain = d; e.HostOnly = false;
            }
            else if (k == "path" && v.StartsWith("/")) e.Path = v;
            else if (k == "max-age" && int.TryParse(v, out var secs)) { e.Expires = DateTime.UtcNow.AddSeconds(secs); expired = secs <= 0; }
            else if (k == "expires" && e.Expires == null && DateTime.TryParse(v, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var when))
            { e.Expires = when; expired = when <= DateTime.UtcNow; }
        }
        lock (_cookies)
        {
            _cookies.RemoveAll(c => c.Name == e.Name && c.Domain == e.Domain && c.Path == e.Path);
            if (!expired) _cookies.Add(e);
        }
        return true;
    }

    // "name=value; name2=value2" for the URL's host and path, or null.
    public string GetCookie(string url)
    {
        var (host, path) = Split(url);
        List<Entry> match;
        lock (_cookies)
        {
            _cookies.RemoveAll(c => c.Expires.HasValue && c.Expires.Value <= DateTime.UtcNow);
            match = _cookies.Where(c => (c.HostOnly ? host == c.Domain : host == c.Domain || host.EndsWith("." + c.Domain)) && path.StartsWith(c.Path))
                .OrderByDescending(c => c.Path.Length).ToList();
        }
        return match.Count == 0 ? null : string.Join("; ", match.Select(c => c.Name + "=" + c.Value));
    }

    public void RemoveAllCookies(IValueCallback callback)
    {
        bool had;
        lock (_cookies) { had = _cookies.Count > 0; _cookies.Clear(); }
        callback?.OnReceiveValue(had);
    }

    [Obsolete] public void RemoveAllCookie() { lock (_cookies) _cookies.Clear(); }
}

public class MimeTypeMap : Java.Lang.Object
{
    /// <summary>
    /// This short table is the whole map in this stub, so any extension not listed gives null from
    /// GetMimeTypeFromExtension, whereas Android's MimeTypeMap knows many more types.
    /// </summary>
    static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["html"] = "text/html", ["htm"] = "text/html", ["txt"] = "text/plain", ["css"] = "text/css", ["js"] = "application/javascript",
        ["json"] = "application/json", ["pdf"] = "application/pdf", ["png"] = "image/png", ["jpg"] = "image/jpeg", ["gif"] = "image/gif",
        ["svg"] = "image/svg+xml", ["apk"] = "application/vnd.android.package-archive",
    };
    MimeTypeMap() { }
    public static MimeTypeMap Singleton { get; } = new MimeTypeMap();
    public string GetMimeTypeFromExtension(string extension) => extension != null && Types.TryGetValue(extension, out var t) ? t : null;

    // The extension of the URL's last path segment ("" if none).
    public static string GetFileExtensionFromUrl(string url)
    {
        if (string.IsNullOrEmpty(url)) return "";
        var u = url.Split('#')[0].Split('?')[0];
        var name = u.Substring(u.LastIndexOf('/') + 1);
        var dot = name.LastIndexOf('.');
        return dot >= 0 && name.Skip(dot + 1).All(c => char.IsLetterOrDigit(c) || c == '_' || c == '-') ? name.Substring(dot + 1) : "";
    }
}

public static class URLUtil
{
    public static bool IsHttpUrl(string url) => url != null && url.Length > 6 && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
    public static bool IsHttpsUrl(string url) => url != null && url.Length > 7 && url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
    public static bool IsNetworkUrl(string url) => IsHttpUrl(url) || IsHttpsUrl(url);
}
