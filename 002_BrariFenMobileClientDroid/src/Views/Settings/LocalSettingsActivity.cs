/*
 * Shows a web settings page in a HybridWebView and connects it to LocalSettingsViewModel. A
 * SettingsWebViewAdapter is shared by the view model, the JavaScript bridge and the page-finished
 * handler. The page's notification get and set requests reach the view model's
 * GetNotificationCommand and SetNotificationCommand. The URL is loaded only after the bridge and
 * the handlers are in place. OnDestroy detaches the adapter's listener.
 */
using Android.App;
using Android.OS;
using Android.Views;
using BrariFen.Mobile.Client.Core.ViewModels.Settings;
using BrariFen.Mobile.Client.Droid.Control;
using BrariFen.Mobile.Client.Droid.Platform;

namespace BrariFen.Mobile.Client.Droid.Views.Settings
{
    /// <summary>
    /// A settings page of the site: the page asks for and sets the player's subscriptions through
    /// the JavaScript interface, as the main page does.
    /// </summary>
    [Activity(Theme = "@style/DaldarexTheme")]
    public class LocalSettingsActivity : BaseActivity<LocalSettingsViewModel>
    {
        private HybridWebView _webView;
        private SettingsWebViewAdapter _webViewAdapter;

        protected override int ActivityLayoutId => Resource.Layout.LocalSettingsLayout;

        protected override void OnCreate(Bundle bundle)
        {
            ToolbarId = Resource.Id.toolbar;
            base.OnCreate(bundle);
            FindViewById<View>(Resource.Id.settingsBack).Click += (s, e) => ViewModel.BackCommand.Execute();
            _webView = FindViewById<HybridWebView>(Resource.Id.settingsWebView);
            // The callback clears both fields. OnDestroy's null-conditional call then skips
            // listener removal once the adapter has released itself.
            _webViewAdapter = new SettingsWebViewAdapter(_webView, () =>
            {
                _webView = null;
                _webViewAdapter = null;
            });
            ViewModel.WebViewAdapter = _webViewAdapter;
            _webViewAdapter.AttachEventListener(n => ViewModel.GetNotificationCommand.Execute(n), n => ViewModel.SetNotificationCommand.Execute(n));
            // The bridge is registered before LoadUrl, so the loaded page can already reach the
            // JSInterface object.
            _webView.AddJavascriptInterface(new NativeBridge(_webViewAdapter), "JSInterface");
            // InitializeView runs after every finished page load, including reloads.
            _webView.PageFinished += (s, e) => _webViewAdapter.InitializeView();
            _webView.Init();
            _webView.LoadUrl(ViewModel.Url);
        }

        protected override void OnDestroy()
        {
            _webViewAdapter?.RemoveEventListener();
            base.OnDestroy();
        }
    }
}
