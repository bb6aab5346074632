/*
 * Hosts the main screen in a drawer layout and connects the view model, the app-wide messenger and
 * Android callbacks. OnCreate sets ToolbarId before calling the base so the toolbar becomes the
 * action bar. It then subscribes to view-model interactions and messenger messages, whose handlers
 * show alerts, rebuild the header buttons or toggle the progress view. Notification extras from
 * OnCreate or OnNewIntent become navigation parameters for the view model. Layout passes become
 * soft-keyboard messages, rotation becomes an orientation message, and a new-version message leads
 * to a download and an install intent.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using BrariFen.Mobile.Client.Core;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using BrariFen.Mobile.Client.Core.ViewModels.Menu;
using BrariFen.Mobile.Client.Droid.Control;
using BrariFen.Mobile.Client.Droid.Views.Helpers;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Newtonsoft.Json;

namespace BrariFen.Mobile.Client.Droid.Views.Main
{
    /// <summary>
    /// The main screen: the page (MainFragment) between the menu drawer and the user panel, under
    /// the toolbar. A notification's tap brings it up with the extra "tn".
    /// </summary>
    [Activity(MainLauncher = true, LaunchMode = LaunchMode.SingleTop, Theme = "@style/DaldarexTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainContainerActivity : BaseActivity<MainContainerViewModel>, IDrawerActivity
    {
        /// <summary>
        /// Request code passed to StartActivityForResult; OnActivityResult forwards only results
        /// with this code to FilePathCallback.
        /// </summary>
        private const int FileChooserRequest = 112;
        /// <summary>
        /// Holding these tokens keeps the weak view-model subscriptions alive; if the tokens were
        /// dropped, the handlers could stop being called.
        /// </summary>
        private IDisposable _sdialogToken, _rightDrawerToken, _subscribeToken, _menuButtonsToken, _propertyToken;
        /// <summary>
        /// Messenger subscription tokens; the MvvmCross messenger holds subscribers weakly by
        /// default, so these fields keep the main-thread handlers registered.
        /// </summary>
        private MvxSubscriptionToken _errorMessageToken, _backgroundToken, _newVersionToken, _accountVisibilityToken;
        /// <summary>
        /// Last keyboard state published by OnGlobalLayout, so a message goes out only when the
        /// state changes.
        /// </summary>
        private bool _keyboardShown;

        protected override int ActivityLayoutId => Resource.Layout.MainContainerLayout;

        public DrawerLayout DrawerLayout { get; private set; }

        /// <summary>
        /// Must be set before the chooser's result arrives; OnActivityResult hands it the result
        /// once and then clears it.
        /// </summary>
        public IValueCallback FilePathCallback { get; set; }

        /// <summary>
        /// Must be set before ShowFileChooser runs, because the chooser intent is built from it.
        /// </summary>
        public WebChromeClient.FileChooserParams FileChooserParams { get; set; }

        /// <summary>
        /// A new binder is created on every read; each text lookup in this class goes through it.
        /// </summary>
        private IMvxLanguageBinder TextSource => new MvxLanguageBinder("", "");

        protected override void OnCreate(Bundle bundle)
        {
            // Must be set before base.OnCreate, which reads ToolbarId to find the toolbar and make
            // it the action bar; Toolbar stays null until then.
            ToolbarId = Resource.Id.toolbar;
            base.OnCreate(bundle);
            DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            // The menu drawer opens from the start edge through the toolbar's menu view, while the
            // user panel at the end edge gets a toggle bound to the toolbar.
            FindViewById<View>(Resource.Id.toolbar_menu).Click += (s, e) => DrawerLayout.OpenDrawer(GravityCompat.Start);
            var userPanelToggle = new EndDrawerToggle(this, DrawerLayout, Toolbar, Resource.String.open_user_panel, Resource.String.close_user_panel);
            DrawerLayout.AddDrawerListener(userPanelToggle);
            // Aligns the toggle's indicator with the drawer's current open state.
            userPanelToggle.SyncState();

            // Sign-out confirmation: the event value is a text key, and OK runs SignOutCommand.
            _sdialogToken = ViewModel.SDialogInteract.WeakSubscribe((s, e) => ShowAlert(new Alert(TextSource.GetText("Msg_Warning"), TextSource.GetText(e.Value),
                TextSource.GetText("Alert_OK"), TextSource.GetText("Alert_Cancel"), new MvxCommand(() => ViewModel.SignOutCommand.Execute()))));
            _rightDrawerToken = ViewModel.RightDrawerInteract.WeakSubscribe((s, e) => OpenUserPanel());
            _menuButtonsToken = ViewModel.RefreshMenuButtons.WeakSubscribe((s, e) => RunOnUiThread(RefreshMenuButtons));
            // Any view-model property change also rebuilds the header; RunOnUiThread keeps the
            // view changes on the UI thread whatever thread raised the event.
            _propertyToken = ViewModel.WeakSubscribe((s, e) => RunOnUiThread(RefreshMenuButtons));
            // Uses the tagged ShowAlert, so a second request while the prompt is up adds no
            // duplicate; the "next time" button sets AppSession.SubscribeLater.
            _subscribeToken = ViewModel.SubscribeInteract.WeakSubscribe((s, e) => ShowAlert("subscribe", new Alert(TextSource.GetText("Alert_SystemMsg"), TextSource.GetText("Msg_NotSettings"),
                TextSource.GetText("Msg_BtnSettings"), TextSource.GetText("Msg_BtnNextTime"), new MvxCommand(() => ViewModel.GoToSettingsCommand.Execute()),
                new MvxCommand(() => Core.Service.AppSession.SubscribeLater = true))));

            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // SubscribeOnMainThread already delivers on the UI thread, so these handlers touch
            // views directly without RunOnUiThread.
            _errorMessageToken = messenger.SubscribeOnMainThread<ErrorMessage>(m => ShowAlert(new Alert(TextSource.GetText("Msg_Ooops"), m.Message)));
            _backgroundToken = messenger.SubscribeOnMainThread<BackgroundActivityMessage>(m => FindViewById<View>(Resource.Id.background_progress).Visibility = m.IsActive ? ViewStates.Visible : ViewStates.Gone);
            _newVersionToken = messenger.SubscribeOnMainThread<NewVersionMessage>(OnNewVersion);
            _accountVisibilityToken = messenger.SubscribeOnMainThread<ToggleAccountVisibilityMessage>(m => RefreshMenuButtons());

            // Every layout pass of the window runs OnGlobalLayout to detect the soft keyboard.
            Window.DecorView.ViewTreeObserver.GlobalLayout += OnGlobalLayout;

            CreateNotificationChannel();
            // Handles a launch from a notification; later taps on a running instance arrive
            // through OnNewIntent because of the SingleTop launch mode.
            ReadNotification(Intent);
            ViewModel.ShowMenuCommand.Execute();
            ViewModel.ShowUserPanel.Execute();
        }

        /// <summary>
        /// The activity stays across a rotation; the page refits a full-screen video.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Publishes true for landscape and false for any other orientation.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new OrientationChangedMessage(newConfig.Orientation == Android.Content.Res.Orientation.Landscape, this));
        }

        /// <summary>
        /// The soft keyboard covers the part of the screen below the window's visible frame; its
        /// opening and closing go to the page.
        /// </summary>
        private void OnGlobalLayout(object sender, EventArgs e)
        {
            var visible = new Android.Graphics.Rect();
            Window.DecorView.GetWindowVisibleDisplayFrame(visible);
            var screenHeight = Resources.DisplayMetrics.HeightPixels;
            // Pixels between the visible frame's bottom and the screen bottom. For example, on a
            // 2000 px screen with the frame ending at 1300, the height is 700.
            var height = screenHeight - visible.Bottom;
            // More than 15% of the screen counts as a keyboard: 700 > 300 is shown, while a 120 px
            // gap stays below the threshold.
            var shown = height > screenHeight * 0.15;
            if (shown == _keyboardShown)
                return;
            _keyboardShown = shown;
            // The height is reported only while shown; hiding sends 0.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new SoftKeyboardMessage(shown ? height : 0, shown ? SoftKeyboardState.Show : SoftKeyboardState.Hide, this));
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // With SingleTop, a repeat launch arrives here instead of creating a new activity, so
            // the notification extra is read again.
            ReadNotification(intent);
        }

        /// <summary>
        /// The toolbar's header buttons for the sign-in state: the player's button shows the balance
        /// and opens sign-in or the user panel, the messages button shows the count.
        /// </summary>
        private void RefreshMenuButtons()
        {
            var header = FindViewById<LinearLayout>(Resource.Id.header_menu);
            // The header is rebuilt from scratch on each refresh, so buttons and their click
            // handlers are never added twice.
            header.RemoveAllViews();
            foreach (var item in MenuHelper.Filter(ViewModel.HeaderMenu, ViewModel.IsAuthenticated))
            {
                var button = new BadgeToolbarButton(this) { Text = item.Title, Icon = ImagePathConverter.EncodeIcon(item.Icon ?? string.Empty) };
                // The view id is the resource id named like the icon; GetIdentifier returns 0 when
                // no such id exists.
                button.Id = Resources.GetIdentifier(item.Icon, "id", PackageName);
                if (item.MenuActionType == MenuActionType.Messages)
                {
                    button.Count = ViewModel.NotificationCount;
                    button.Visible = ViewModel.IsNotificationAvailable;
                }
                // Only the item with icon header_player_icon gets the balance and runs
                // UserCommand; every other item runs HeaderMenuCommand.
                if ("header_player_icon".Equals(item.Icon))
                {
                    button.Currency = ViewModel.UserButtonCurrency;
                    button.Value = ViewModel.UserButton;
                    button.IsValueHidden = !Core.Service.AppSession.IsAccountVisible;
                    button.Click += (s, e) => ViewModel.UserCommand.Execute(item);
                }
                else
                    button.Click += (s, e) => ViewModel.HeaderMenuCommand.Execute(item);
                header.AddView(button);
            }
        }

        private void OpenUserPanel()
        {
            // When a user fragment is attached, it is marked visible before the end drawer opens.
            var userPanel = SupportFragmentManager.Fragments.OfType<Menu.UserFragment>().FirstOrDefault();
            if (userPanel != null)
                userPanel.ViewModel.IsFragmentVisible = true;
            DrawerLayout.OpenDrawer(GravityCompat.End);
        }

        /// <summary>
        /// The channel the push messages are shown on (Android 8 and later).
        /// </summary>
        private void CreateNotificationChannel()
        {
            // NotificationChannel exists only from API 26 (O); older versions return without a
            // channel.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;
            // Android keeps one channel per id, so repeating this on each OnCreate adds no further
            // channels.
            var channel = new NotificationChannel(Constants.CHANNEL_ID, GetString(Resource.String.app_name), NotificationImportance.Default);
            ((NotificationManager)GetSystemService(NotificationService)).CreateNotificationChannel(channel);
        }

        /// <summary>
        /// A notification's message (the extra "tn") is opened when the view appears.
        /// </summary>
        private void ReadNotification(Intent intent)
        {
            // The extra holds a JSON MainContainerViewModelNavParam; a null intent or an empty
            // extra leaves the view model untouched.
            var tn = intent?.GetStringExtra("tn");
            if (!string.IsNullOrEmpty(tn))
                ViewModel.Prepare(JsonConvert.DeserializeObject<MainContainerViewModelNavParam>(tn));
        }

        private void OnNewVersion(NewVersionMessage message)
        {
            // The same command serves both dialogs and starts the download.
            var ok = new MvxCommand(() => DownloadNewVersion(message));
            // A mandatory update gets a dialog with only the update action; an optional one also
            // offers skipping.
            if (message.IsMandatoryUpdate)
                ShowAlert(new AlertMandatoryUpgrade(TextSource.GetText("Msg_Update"), message.ReleaseNotes, ok));
            else
                ShowAlert(new Alert(TextSource.GetText("Msg_Update"), message.ReleaseNotes, TextSource.GetText("Msg_Update"), TextSource.GetText("Msg_SkipUpdate"), ok));
        }

        /// <summary>
        /// Downloads the new version with its progress shown, then hands the file to the installer.
        /// A mandatory update that is cancelled or fails is asked for again.
        /// </summary>
        private void DownloadNewVersion(NewVersionMessage message)
        {
            var url = message.Url;
            // A fresh id per download lets the progress dialog cancel exactly this task.
            var id = Guid.NewGuid();
            // The file is saved in the cache directory under the last segment of the URL path, so
            // a path ending in app.apk is saved as app.apk there.
            var path = System.IO.Path.Combine(CacheDir.AbsolutePath, System.IO.Path.GetFileName(new Uri(url).LocalPath));
            var downloadHelper = Mvx.IoCProvider.Resolve<IDownloadHelper>();
            var progress = new DownloadProgress(() => downloadHelper.CancelTask(id));
            ShowAlert(progress);
            // Callbacks in order are completion, failure, progress percent and cancellation. Each
            // hops to the UI thread, and all but the progress callback dismiss the dialog first.
            downloadHelper.CreateDownloadTask(id, url, path,
                () => RunOnUiThread(() => { progress.Dismiss(); Install(path); }),
                ex => RunOnUiThread(() => { progress.Dismiss(); AskAgainIfMandatory(message); ShowAlert(new Alert(TextSource.GetText("Msg_Ooops"), TextSource.GetText("Error_Download", url))); }),
                percent => RunOnUiThread(() => progress.Progress = percent),
                () => RunOnUiThread(() => { progress.Dismiss(); AskAgainIfMandatory(message); }));
        }

        private void AskAgainIfMandatory(NewVersionMessage message)
        {
            // Re-shows the mandatory prompt, so cancelling or a failed download leads back to the
            // required update.
            if (message.IsMandatoryUpdate)
                OnNewVersion(message);
        }

        private void Install(string path)
        {
            // Listeners get the file path before the installer starts.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new VersionDownloadedMessage(path, this));
            var intent = new Intent(Intent.ActionView);
            // A file Uri of the cached package with the Android package MIME type; it opens in a
            // new task with read permission granted.
            intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(path)), "application/vnd.android.package-archive");
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            StartActivity(intent);
        }

        private void ShowAlert(AndroidX.Fragment.App.DialogFragment alert)
        {
            alert.Show(SupportFragmentManager, "alert");
        }

        /// <summary>
        /// A prompt that is asked again while it shows is not shown twice.
        /// </summary>
        private void ShowAlert(string tag, AndroidX.Fragment.App.DialogFragment alert)
        {
            // Looks up by tag, so a dialog with the same tag that is still attached keeps the new
            // one from showing.
            if (SupportFragmentManager.FindFragmentByTag(tag) == null)
                alert.Show(SupportFragmentManager, tag);
        }

        public void CloseDrawers()
        {
            DrawerLayout.CloseDrawers();
        }

        public void HideSoftKeyboard()
        {
            // Clears focus from the focused view; nothing happens when no view has focus.
            CurrentFocus?.ClearFocus();
        }

        /// <summary>
        /// Back closes an open drawer, then walks back the page's history, then leaves.
        /// </summary>
        public override void OnBackPressed()
        {
            if (DrawerLayout.IsDrawerOpen(GravityCompat.Start) || DrawerLayout.IsDrawerOpen(GravityCompat.End))
            {
                CloseDrawers();
                return;
            }
            // The last attached MainFragment decides whether its own history can go back.
            var main = SupportFragmentManager.Fragments.OfType<MainFragment>().LastOrDefault();
            if (main != null && main.CheckIfCanGoBack())
            {
                main.GoBack();
                return;
            }
            base.OnBackPressed();
        }

        /// <summary>
        /// The page asked for a file: the chooser's answer goes back through FilePathCallback.
        /// </summary>
        public void ShowFileChooser(bool camera)
        {
            StartActivityForResult(Intent.CreateChooser(FileChooserParams.CreateIntent(), TextSource.GetText("Msg_FileChooser")), FileChooserRequest);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == FileChooserRequest && FilePathCallback != null)
            {
                // ParseResult turns the result code and data into the URI array the callback
                // expects; a cancelled chooser yields null.
                FilePathCallback.OnReceiveValue(WebChromeClient.FileChooserParams.ParseResult((int)resultCode, data));
                // Cleared so the callback receives only one answer, and later chooser results are
                // not forwarded.
                FilePathCallback = null;
            }
        }
    }
}
