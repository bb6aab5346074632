/*
 * Connects C# code with the page shown in a HybridWebView. InitializeView injects a script that
 * listens for custom 'nortaria.*' window events and forwards each event's detail as JSON to
 * methods of a JSInterface object. JsEventFired takes an event name and JSON text; it handles the
 * notification and full-screen names itself and hands any other name to the handler set through
 * AttachEventListener. In the other direction, Execute and CallJavaScript run script in the page
 * by loading a javascript: URL. Refresh, Stop, Pause, Resume and Reload are posted to the main
 * thread, while Clear empties the Android cookie store.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Droid.Control;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Android.Views.ViewGroup;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public class WebViewAdapter : ICommonWebViewAdapter, IWebViewAdapter, ISettingsWebViewAdapter
    {
        HybridWebView webview;
        /// <summary>
        /// Each handler slot holds one delegate: attaching again replaces it, and
        /// RemoveEventListener clears all three while close stays set.
        /// </summary>
        Action<EventData> eventhandler;
        Action<LiveNotification> getNotificationHandler;
        Action<LiveNotification> setNotificationHandler;
        Action close;

        /// <summary>
        /// Script injected into the page. The nortariaIsInjected guard keeps listeners from being
        /// added twice when InitializeView runs again on the same page, but the ready event is
        /// dispatched on every run.
        /// </summary>
        private string jsInjection = @"
if (!window.nortariaIsInjected) {
window.addEventListener('nortaria.setPlayerData', function (e) {
    JSInterface.setPlayerData(JSON.stringify(e.detail));
    return;
});

window.addEventListener('nortaria.setPlayerNotification', function (e) {
    JSInterface.setNotificatios(JSON.stringify(e.detail));
    return;
});

window.addEventListener('nortaria.setPlayerAccounts', function (e) {
    JSInterface.setPlayerAccounts(JSON.stringify(e.detail));
    return;
});

window.addEventListener('nortaria.setPlayerBonuses', function (e) {
    JSInterface.setPlayerBonuses(JSON.stringify(e.detail));
    return;
});


window.addEventListener('nortaria.test', function (e) {
    alert('notification');

    return;
});

window.addEventListener('nortaria.getNotifications', nortariaGetNotifications);
function nortariaGetNotifications(e) {
    JSInterface.getNotifications(JSON.stringify(e.detail));
    return;
}

window.callid = 0;

window.addEventListener('nortaria.setNotification', nortariaSetNotification);

function nortariaSetNotification (e) {
    window.callid = window.callid + 1;
    JSInterface.setNotifications(JSON.stringify(e.detail));
    return;
}

window.addEventListener('nortaria.fullScreenStart', function (e) {

    var docElm = document.documentElement;
    docElm.webkitRequestFullScreen();
    JSInterface.fullScreenStart(JSON.stringify(e.detail));
    return;
});
window.addEventListener('nortaria.fullScreenStop', function (e) {
    document.webkitExitFullscreen();
    JSInterface.fullScreenStop();
    return;
});

window.nortariaIsInjected = true;
}
var event = new Event('nortaria.xamarin.ready');
window.dispatchEvent(event);";

        public WebViewAdapter(HybridWebView view, Action close)
        {
            webview = view;
            this.close = close;
        }

        public void AttachEventListener(Action<EventData> act)
        {
            eventhandler = act;
        }

        public void AttachEventListener(Action<LiveNotification> geth, Action<LiveNotification> seth)
        {
            getNotificationHandler = geth;
            setNotificationHandler = seth;
        }

        public void RemoveEventListener()
        {
            eventhandler = null;
            getNotificationHandler = null;
            setNotificationHandler = null;
        }

        public void JsEventFired(string name, string msg)
        {
            if ("getNotifications".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                // Name matching ignores case, so 'GetNotifications' also lands here, and the JSON
                // becomes a LiveNotification for the get handler.
                LiveNotification notification = JsonConvert.DeserializeObject<LiveNotification>(msg);
                getNotificationHandler?.Invoke(notification);
                return;
            }
            if ("setNotifications".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                LiveNotification notification = JsonConvert.DeserializeObject<LiveNotification>(msg);
                setNotificationHandler?.Invoke(notification);
                return;
            }
            if ("fullScreenStart".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                FullScreenStartMsg fullScreenStart = JsonConvert.DeserializeObject<FullScreenStartMsg>(msg);
                // keep is true only when the message parses and StopOnUrlChange is exactly false.
                // The message 'null' gives a null object, ?. yields null and null == false is
                // false, so keep stays false.
                var keep = fullScreenStart?.StopOnUrlChange == false;
                StartFullScreen(keep);
                return;
            }
            if ("fullScreenStop".Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                StopFullScreen();
                return;
            }
            // Names not matched above reach the general handler, and only when one is attached.
            if (eventhandler != null)
            {
                EventData eventData = new EventData();
                eventData.Name = name;
                eventData.JsonData = msg;

                try
                {
                    // JObject.Parse accepts only a JSON object. For text such as '[1,2]' it throws
                    // and Data is not assigned, but the handler still gets Name and the raw
                    // JsonData.
                    eventData.Data = JObject.Parse(msg);
                }
                catch
                {
                }

                // Read once more: the listener may have been removed on the UI thread meanwhile.
                eventhandler?.Invoke(eventData);
            }
        }

        public async Task<string> Execute(string what, object data)
        {
            string script = string.Empty;

            // Example: what 'app.show' with data new { id = 3 } gives 'var p =
            // {"id":3};(app.show(p))', and without data it gives '(app.show())'.
            if (data != null)
            {
                var param = JsonConvert.SerializeObject(data);
                script = $"var p = {param};";
                script += "(" + what + "(p))";
            }
            else
            {
                script = "(" + what + "())";
            }
            CallJavaScript(script);
            // Returns an empty string at once; the script's result is never read back.
            return string.Empty;
        }

        public void Close()
        {
            if (close != null)
                close();
        }

        public void CallJavaScript(string script)
        {
            StringBuilder str = new StringBuilder();
            // The try/catch keeps a script error inside the page, where its message goes to the
            // browser console.
            str.Append("javascript:try{");
            str.Append(script);
            str.Append("}catch(error){ console.error(error.message);}");
            webview.SilentLoadUrl(str.ToString());
        }

        public void InitializeView()
        {
            // Base64 lets the multi-line script, with its own quotes, travel inside one
            // single-quoted string literal in the URL, and atob decodes it in the page; ASCII
            // suffices because the script contains only ASCII characters.
            var scripttag = Base64.EncodeToString(System.Text.Encoding.ASCII.GetBytes(jsInjection), Base64Flags.NoWrap);
            // The script element is appended to the first head element, so the page's document
            // needs one.
            webview.SilentLoadUrl("javascript:(function() {" +
            "var parent = document.getElementsByTagName('head').item(0);" +
            "var script = document.createElement('script');" +
            "script.type = 'text/javascript';" +
            // Tell the browser to BASE64-decode the string into your script !!!
            "script.innerHTML = window.atob('" + scripttag + "');" +
            "parent.appendChild(script)" +
            "})()");
        }

        public void Refresh()
        {
            // Android WebView calls belong on the main thread, so the reload is posted through the
            // MvvmCross dispatcher and its Task is not awaited.
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                webview.ForceReload();
            });
        }

        public void Clear()
        {


            // With a null callback the removal gives no completion notice; Flush then persists the
            // cleared store.
            global::Android.Webkit.CookieManager.Instance.RemoveAllCookies(null);
            global::Android.Webkit.CookieManager.Instance.Flush();
        }

        public void Stop()
        {
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                // Unlike Pause, Stop first loads an empty URL and then pauses the view.
                webview.LoadUrl("");
                webview.OnPause();
            });
        }

        public void Pause()
        {
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                webview.OnPause();
            });
        }

        public void Resume()
        {
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                webview.OnResume();
            });
        }

        public void Reload()
        {
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                webview.Reload();
            });
        }

        public void StartFullScreen(bool keep)
        {
            // Forwards keep, from JsEventFired or the caller, with a fixed false second argument.
            webview.StartFullScreen(keep, false);
        }

        public void StopFullScreen()
        {
            webview.StopFullScreen();
        }

        public System.Net.CookieCollection GetCookie()
        {
            // Returns HybridWebView.Cookie directly; this adapter builds no cookies itself.
            return webview.Cookie;
        }
    }
}
