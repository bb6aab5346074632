/*
 * Shows a WebView's full-screen content by adding it to the activity's decor view, and restores
 * the saved system UI flags and orientation when that content closes. It also grants geolocation
 * prompts and hands file chooser requests to MainContainerActivity. OnShowCustomView saves the
 * current state and calls FitFullScreenView, which sizes the view and adds it. HideCustomView
 * reverses this, tells the WebView's callback and raises CustomViewHidden. Every step acts on
 * Helper.CurrentActivity, and the "CustomView" tag lets FitFullScreenView find a view that is
 * already attached and lay it out again instead of adding it twice.
 */
using System;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using BrariFen.Mobile.Client.Droid.Platform;
using BrariFen.Mobile.Client.Droid.Views.Main;
using AndroidX.Core.Content;
using Android.OS;
using static Android.Provider.Settings;
using Firebase.Crashlytics;
using Android.Net;

namespace BrariFen.Mobile.Client.Droid.Control
{
    public class ChromeClient : WebChromeClient
    {
        /// <summary>
        /// Non-null only while full-screen content is shown, and IsFullScreen is based on this
        /// field.
        /// </summary>
        View mCustomView;
        /// <summary>
        /// The decor view flags and requested orientation from before full screen, put back by
        /// HideCustomView.
        /// </summary>
        Android.Views.StatusBarVisibility mOriginalSystemUiVisibility;
        ScreenOrientation mOriginalOrientation;
        /// <summary>
        /// Kept so the WebView can be told when the full-screen view goes away.
        /// </summary>
        ICustomViewCallback mCustomViewCallback;
        ViewInsetListener mInsetListener;
        public event EventHandler<EventArgs> CustomViewHidden;
        public bool KeepFullScreenOnUrlChange { get; set; }

        public bool IsFullScreen => mCustomView is not null;

        public ChromeClient()
        { }

        public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
            // The origin is allowed, and the grant is not retained, so the prompt is answered
            // again on each request.
            callback.Invoke(origin, true, false);
        }

        public override void OnHideCustomView()
        {
            HideCustomView();
        }

        public void HideCustomView()
        {
            // Hiding twice or before showing is a no-op, which makes it safe to call from both the
            // override and the page-finished handling.
            if (mCustomView == null)
                return;


            ((FrameLayout)Helper.CurrentActivity.Window.DecorView).RemoveView(mCustomView);

            // The inset listener is detached before the reference is cleared so the removed view
            // no longer pads itself.
            mCustomView.SetOnApplyWindowInsetsListener(null);
            mCustomView = null;

            // Flags and orientation are restored only after the view is removed, leaving the
            // activity as it was before OnShowCustomView.
            Helper.CurrentActivity.Window.DecorView.SystemUiVisibility = mOriginalSystemUiVisibility;

            Helper.CurrentActivity.RequestedOrientation = mOriginalOrientation;

            // The WebView is told the custom view is gone before listeners hear of it through
            // CustomViewHidden.
            mCustomViewCallback.OnCustomViewHidden();

            mCustomViewCallback = null;

            CustomViewHidden?.Invoke(this, new EventArgs());
        }

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            if (mCustomView != null)
            {
                OnHideCustomView();
                // The new view is not shown, so its callback is told it is hidden.
                callback.OnCustomViewHidden();
                return;
            }

            // Each shown view gets its own listener that keeps it padded by the stable insets.
            mInsetListener = new ViewInsetListener();
            view.SetOnApplyWindowInsetsListener(mInsetListener);



            // FitFullScreenView looks the view up by this tag to decide whether it is already in
            // the decor view.
            view.Tag = "CustomView";
            mCustomView = view;
            mCustomViewCallback = callback;
            // The state is captured before FitFullScreenView changes the flags, so the captured
            // values are the ones from before full screen.
            mOriginalSystemUiVisibility = Helper.CurrentActivity.Window.DecorView.SystemUiVisibility;
            mOriginalOrientation = Helper.CurrentActivity.RequestedOrientation;
            FitFullScreenView();
        }
        /// <summary>
        /// Can be called again, for example after rotation. While no view is shown it does nothing;
        /// otherwise it recomputes margins and flags and adds or re-lays out the view.
        /// </summary>
        public void FitFullScreenView()
        {
            if (mCustomView == null)
                return;

            var layout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            var rect = new Rect();
            var window = Helper.CurrentActivity.Window;
            // The visible frame excludes system bars, so its top is the status bar height. With a
            // top of 63, a content top of 63, a decor bottom of 2340 and a content bottom of 2214,
            // topPadding is 0 and bottomPadding is 126.
            window.DecorView.GetWindowVisibleDisplayFrame(rect);

            int topWindowSpace = rect.Top;
            var contentTop = window.FindViewById(Android.Resource.Id.Content).Top;
            var contentBottom = window.FindViewById(Android.Resource.Id.Content).Bottom;

            int topPadding = contentTop - topWindowSpace;
            int bottomPadding = window.DecorView.Bottom - contentBottom;

            var orientation = Helper.CurrentActivity.Resources.Configuration.Orientation;
            // Landscape hides both bars immersively with no margins. Portrait keeps the bars and
            // insets the view by the measured margins.
            if (orientation == Android.Content.Res.Orientation.Landscape)
            {
                Helper.CurrentActivity.Window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)(SystemUiFlags.HideNavigation |
                                                     SystemUiFlags.Fullscreen |
                                                     SystemUiFlags.LayoutStable |
                                                     SystemUiFlags.LayoutHideNavigation |
                                                     SystemUiFlags.LayoutFullscreen |
                                                     SystemUiFlags.Immersive);
            }
            else
            {
                Helper.CurrentActivity.Window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)(SystemUiFlags.LayoutStable |
                                                  SystemUiFlags.LayoutFullscreen);
                // Math.Abs keeps the margins non-negative when the content view extends past the
                // visible frame.
                layout.TopMargin = Math.Abs(topPadding);
                layout.BottomMargin = Math.Abs(bottomPadding);
            }

            // The first fit adds the view, and later fits only update its layout parameters, so
            // the view is never attached twice.
            var fullScreenView = Helper.CurrentActivity.Window.DecorView.FindViewWithTag(mCustomView.Tag);
            if (fullScreenView == null)
            {
                ((FrameLayout)Helper.CurrentActivity.Window.DecorView).AddView(mCustomView, layout);


            }
            else
            {
                fullScreenView.LayoutParameters = layout;
                fullScreenView.RequestLayout();
            }

            // Setting the navigation bar color to match the app.
            Android.Util.TypedValue val = new Android.Util.TypedValue();
            Helper.CurrentActivity.Theme.ResolveAttribute(Droid.Resource.Attribute.colorSupportWindow, val, true);
            Color color = Helper.CurrentActivity.Resources.GetColor(val.ResourceId);
            Helper.CurrentActivity.Window.SetNavigationBarColor(color);

        }

        bool IsNavigationBarRightOfContent()
        {
            var r = new Rect();
            Helper.CurrentActivity.Window.DecorView.GetWindowVisibleDisplayFrame(r);

            return Helper.CurrentActivity.Resources.DisplayMetrics.WidthPixels == r.Bottom;
        }

        public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {
            // File choosing works only when the current activity is MainContainerActivity.
            // Returning false lets the WebView cancel the chooser.
            if (Helper.CurrentActivity is not MainContainerActivity context)
                return false;

            // The callback and parameters are stored on the activity, which must finish the choice
            // later, either directly or after the permission answer.
            context.FilePathCallback = filePathCallback;
            context.FileChooserParams = fileChooserParams;

            // Check camera permission
            if (ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.Camera) != Permission.Granted)
            {
                // The chooser is not opened here. The value 111 is the request code passed back
                // with the permission result.
                AndroidX.Core.App.ActivityCompat.RequestPermissions(context, new string[] { Android.Manifest.Permission.Camera }, 111);
            }
            else
            {
                context.ShowFileChooser(true);
            }
            // True tells the WebView that the callback will be answered.
            return true;
        }

    }
    /// <summary>
    /// Pads the full-screen view by the stable insets; insets come again on each layout pass or
    /// rotation, so the padding is set to them rather than added.
    /// </summary>
    public class ViewInsetListener : Java.Lang.Object, View.IOnApplyWindowInsetsListener
    {
        public WindowInsets OnApplyWindowInsets(View v, WindowInsets insets)
        {
            v.SetPadding(insets.StableInsetLeft, insets.StableInsetTop, insets.StableInsetRight, insets.StableInsetBottom);
            return insets;
        }
    }
}
