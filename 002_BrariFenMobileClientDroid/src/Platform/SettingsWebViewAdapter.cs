/*
 * Connects the hybrid settings web page and native code in both directions. InitializeView injects
 * a script that turns the page's easitmapp.* events into calls on the JSInterface bridge. Those
 * calls arrive through NativeBridge at JsEventFired, which deserializes the JSON and either hands
 * notifications to the handlers set by AttachEventListener or switches full screen. In the other
 * direction, Execute and CallJavaScript run script in the page as javascript: URLs on the main
 * thread. Close, Refresh and Stop forward to the callback and WebView supplied by the owner.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Droid.Control;
using MvvmCross;
using Java.Net;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.ViewModels;
using MvvmCross.Navigation;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MvvmCross.Platforms.Android;
using Android.Content;
using System.Text;
using Microsoft.Win32.SafeHandles;
using MvvmCross.Base;
using Android.Util;
using Xamarin.Essentials;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public class SettingsWebViewAdapter : ISettingsWebViewAdapter
    {
        private HybridWebView webview;
        private Action<LiveNotification> getNotificationHandler;
        private Action<LiveNotification> setNotificationHandler;
        private Action close;
        /// <summary>
        /// The window.easitmappIsInjected flag keeps listeners from being added twice when the
        /// script is injected again into the same page. The easitmapp.xamarin.ready event is still
        /// dispatched on every injection.
        /// </summary>
        private string jsInjection = @"
if (!window.easitmappIsInjected) {
window.addEventListener('easitmapp.test', function (e) {
    alert('notification');

    return;
});

window.addEventListener('easitmapp.getNotifications', easitmappGetNotifications);
function easitmappGetNotifications(e) {

    JSInterface.getNotifications(JSON.stringify(e.detail));
    return;
}

window.callid = 0;

window.addEventListener('easitmapp.setNotification', easitmappSetNotification);

function easitmappSetNotification (e) {
    window.callid = window.callid + 1;
    JSInterface.setNotifications(JSON.stringify(e.detail));
    return;
}


window.addEventListener('easitmapp.fullScreenStart', function (e) {
    JSInterface.fullScreenStart(JSON.stringify(e.detail));
    var docElm = document.documentElement;
    docElm.webkitRequestFullScreen();
    return;
});
window.addEventListener('easitmapp.fullScreenStop', function (e) {
    document.webkitExitFullscreen();
    JSInterface.fullScreenStop();
    return;
});

window.easitmappIsInjected = true;
}
var event = new Event('easitmapp.xamarin.ready');
window.dispatchEvent(event);";

        public SettingsWebViewAdapter(HybridWebView view, Action close)
        {
            webview = view;
            this.close = close;
        }

        public void AttachEventListener(Action<LiveNotification> geth, Action<LiveNotification> seth)
        {
            // Replaces any earlier pair, so only the latest handlers receive events.
            getNotificationHandler = geth;
            setNotificationHandler = seth;
        }

        public void RemoveEventListener()
        {
            getNotificationHandler = null;
            setNotificationHandler = null;
        }

        /// <summary>
        /// Names match case-insensitively, and unknown names are ignored. Notifications are
        /// deserialized even when no handler is attached, and are then dropped.
        /// </summary>
        public void JsEventFired(string name, string msg)
        {
            if ("getNotifications".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                var cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<LiveNotification>(msg);
                getNotificationHandler?.Invoke(cmd);
            } 
            else
            if ("setNotifications".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                var cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<LiveNotification>(msg);
                setNotificationHandler?.Invoke(cmd);
            }
            else
            if ("fullScreenStart".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                var cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<FullScreenStartMsg>(msg);
                // Full screen is kept across URL changes only when the page sent StopOnUrlChange:
                // false. A missing value or a null object gives false.
                var keep = cmd?.StopOnUrlChange == false;
                StartFullScreen(keep);
            }
            else
            if ("fullScreenStop".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                StopFullScreen();
            }            
        }

        /// <summary>
        /// Builds a call on the page: Execute("update", new { a = 1 }) runs var p =
        /// {"a":1};(update(p)). The script is only queued, so the returned empty string never holds
        /// the page's result.
        /// </summary>
        public async Task<string> Execute(string what, object data)
        {
            var js = string.Empty;
            if (data != null)
            {
                var sdata= JsonConvert.SerializeObject(data);
                js = "var p = " + sdata + ";";
                js += "(" + what + "(p))";
            }
            else
            {
                js += "(" + what + "())";
            }

            CallJavaScript(js);
            return String.Empty;
        }
        
        public void Close()
        {
            close?.Invoke();            
        }

        public void CallJavaScript(string script)
        {
            // Queued on the main thread without waiting. The try/catch wrapper sends page errors
            // to the browser console instead of back to the caller.
            _ = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                var sb = new StringBuilder();
                sb.Append("javascript:try{");
                sb.Append(script);
                sb.Append("}catch(error){ console.error(error.message);}");

                webview.SilentLoadUrl(sb.ToString());
            }, true);
        }

        public void InitializeView()
        {
            // Base64 lets the multi-line script travel inside a javascript: URL without escaping,
            // and window.atob decodes it in the page. ASCII encoding turns any non-ASCII character
            // into '?', so the script must stay ASCII. The loaded page needs a head element.
            var encodedScript = Android.Util.Base64.EncodeToString(Encoding.ASCII.GetBytes(jsInjection), Android.Util.Base64Flags.NoWrap);
            webview.SilentLoadUrl("javascript:(function() {" +
                              "var parent = document.getElementsByTagName('head').item(0);" +
                              "var script = document.createElement('script');" +
                              "script.type = 'text/javascript';" +
                              // Tell the browser to BASE64-decode the string into your script !!!
                              "script.innerHTML = window.atob('" + encodedScript + "');" +
                              "parent.appendChild(script)" +
                              "})()");
        }

        public void Refresh()
        {
            _ = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {            
                webview.Reload();
            }, true);
        }

        public void Stop()
        {
            _ = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                // Pauses the WebView rather than stopping the current load.
                webview.OnPause();
            }, true);
        }

        public void StartFullScreen(bool keep)
        {
            webview.StartFullScreen(keep, false);            
        }

        public  void StopFullScreen()
        {
            webview.StopFullScreen();
        }

        public CookieCollection GetCookie()
        {
            return webview.Cookie;
        }
    }
}
