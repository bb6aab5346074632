/*
 * Shows the app settings screen. Its language and login-method choices are radio buttons built at
 * run time from the view model and AppSession.Data. OnCreate subscribes to two view-model messages
 * and only then runs CreateActivityCommand: the first message builds both radio groups, and the
 * second reports the result of a login-method change. Choosing a language runs
 * ChooseLanguageCommand, then schedules a relaunch of the app and ends the process. Choosing a
 * login method may first ask for a fingerprint scan or for credentials in an AlertFingerPrintLogin
 * dialog before ChooseLoginMethodCommand runs. After a failure or a cancel, the login group is
 * rebuilt from the session, so the checked button falls back to the method actually saved.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BrariFen.Mobile.Client.Core.ViewModels.Control;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using BrariFen.Mobile.Client.Droid.Control;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.ViewModels;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Service = BrariFen.Mobile.Client.Core.Service;

namespace BrariFen.Mobile.Client.Droid.Views.Main
{
    /// <summary>
    /// Screen-size and orientation changes are declared as handled, so rotating does not recreate
    /// the activity, and the radio buttons added at run time and the subscriptions survive.
    /// </summary>
    [Activity(Theme = "@style/DaldarexTheme", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden, NoHistory = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class AppSettingsActivity : BaseActivity<AppSettingsViewModel>
    {
        /// <summary>
        /// These hold the tokens from WeakSubscribe. The subscriptions last only as long as the
        /// tokens are kept.
        /// </summary>
        private IDisposable _token;
        private IDisposable _loginMethodToken;

        private RadioGroup _languageGroup;
        private RadioGroup _loginMethodGroup;
        /// <summary>
        /// This is the description shown only while biometric login is selected or being set up.
        /// </summary>
        private View _biometricsSafeDescription;



        protected override int ActivityLayoutId => Resource.Layout.AppSettingsView;



        protected override void OnCreate(Bundle savedInstanceState)
        {
            ToolbarId = Resource.Id.toolbar;

            base.OnCreate(savedInstanceState);

            _biometricsSafeDescription = FindViewById(Resource.Id.text_log_biometrics_description);

            // Xamarin.Essentials and the fingerprint plugin are set up only when biometrics are
            // enabled. The plugin needs the current activity to show its prompt.
            if (Service.AppSession.Data.EnableBiometrics)
            {
                Xamarin.Essentials.Platform.Init(this, savedInstanceState);

                CrossFingerprint.SetCurrentActivityResolver(() => Xamarin.Essentials.Platform.CurrentActivity);
            }

            FindViewById<ImageView>(Resource.Id.back).Click += Back_Click;

            _languageGroup = FindViewById<RadioGroup>(Resource.Id.radiogroup_language);
            _loginMethodGroup = FindViewById<RadioGroup>(Resource.Id.radiogroup_login_method);

            // Both groups are built inside BeginInvokeOnMainThread because the message may arrive
            // off the UI thread and views must be touched on it. The subscription is made before
            // CreateActivityCommand runs below, so a message it raises is not missed.
            _token = ViewModel.MessageInteraction.WeakSubscribe((s, e) =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    AddLanguageSettings();
                    AddLoginMethodSettings();
                });

            });

            // The outcome is read from ViewModel.LoginMethodSetUpResult. On failure the group is
            // rebuilt, so the button the user tapped is unchecked again and the saved method
            // shows.
            _loginMethodToken = ViewModel.MessageLoginMethodInteraction.WeakSubscribe((s, e) =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    var textProvider = Mvx.IoCProvider.Resolve<IMvxTextProvider>();

                    if (ViewModel.LoginMethodSetUpResult)
                    {
                        DisplayAlert(textProvider.GetText("Alert_SystemMsg"), textProvider.GetText("AppSettings_AuthorizeBiometricsAccept"));
                    }
                    else
                    {
                        DisplayAlert(textProvider.GetText("Alert_SystemMsg"), textProvider.GetText("AppSettings_TurnOnBiometricsError"));

                        AddLoginMethodSettings();
                    }
                });
            });

            //activity create
            ViewModel.CreateActivityCommand.ExecuteAsync();
        }



        /// <summary>
        /// Adds one button per AvailableLanguages entry. The key is both the text-resource key and
        /// the Tag that Rb_Click reads, and an entry whose Value is true starts checked. When
        /// EnableLanguages is false, the section stays hidden.
        /// </summary>
        private void AddLanguageSettings()
        {
            if (Service.AppSession.Data.EnableLanguages)
            {
                //language view
                FindViewById(Resource.Id.layout_languages).Visibility = ViewStates.Visible;

                foreach (var lang in ViewModel.AvailableLanguages)
                {
                    var textProvider = Mvx.IoCProvider.Resolve<IMvxTextProvider>();

                    var rb = new AppCompatRadioButton(this)
                    {
                        LayoutParameters = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                        Id = View.GenerateViewId(),
                        Text = textProvider.GetText(lang.Key),
                        Tag = lang.Key,
                        TextSize = (float)16.0
                    };
                    (rb.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin = 0;
                    // The radio circle and the text are tinted white to suit the dark theme.
                    rb.ButtonDrawable.SetColorFilter(Android.Graphics.Color.White, Android.Graphics.PorterDuff.Mode.SrcIn);
                    rb.SetTextColor(Android.Graphics.Color.White);
                    rb.Checked = lang.Value;
                    rb.Click += Rb_Click;

                    _languageGroup.AddView(rb);
                }
            }
        }

        /// <summary>
        /// Rebuilds the three login-method buttons: permanent, require login and biometric. Each
        /// Tag is the enum name that RbLogin_Click compares against. RemoveAllViews runs first, so
        /// a rebuild replaces the buttons instead of adding a second set, and each Checked state is
        /// read again from AppSession.Data.LoginMethod. This method does nothing when biometrics
        /// are disabled.
        /// </summary>
        private void AddLoginMethodSettings()
        {
            if (Service.AppSession.Data.EnableBiometrics)
            {
                if (Service.AppSession.Data.LoginMethod == LoginMethod.Biometriclogin)
                {
                    _biometricsSafeDescription.Visibility = ViewStates.Visible;
                }
                else
                {
                    _biometricsSafeDescription.Visibility = ViewStates.Gone;
                }

                _loginMethodGroup.RemoveAllViews();

                //login method view
                FindViewById(Resource.Id.layout_login_method).Visibility = ViewStates.Visible;

                //append permanent login
                var textProvider = Mvx.IoCProvider.Resolve<IMvxTextProvider>();
                var rb = new AppCompatRadioButton(this)
                {
                    LayoutParameters = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                    Id = View.GenerateViewId(),
                    Text = textProvider.GetText(LoginMethod.Permanentlogin.ToString()),
                    Tag = LoginMethod.Permanentlogin.ToString(),
                    TextSize = (float)16.0
                };
                (rb.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin = 0;
                rb.ButtonDrawable.SetColorFilter(Android.Graphics.Color.White, Android.Graphics.PorterDuff.Mode.SrcIn);
                rb.SetTextColor(Android.Graphics.Color.White);
                rb.Checked = Service.AppSession.Data.LoginMethod == LoginMethod.Permanentlogin;
                rb.Click += RbLogin_Click;

                _loginMethodGroup.AddView(rb);

                rb = new AppCompatRadioButton(this)
                {
                    LayoutParameters = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                    Id = View.GenerateViewId(),
                    Text = textProvider.GetText(LoginMethod.Requirelogin.ToString()),
                    Tag = LoginMethod.Requirelogin.ToString(),
                    TextSize = (float)16.0
                };
                (rb.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin = 0;
                rb.ButtonDrawable.SetColorFilter(Android.Graphics.Color.White, Android.Graphics.PorterDuff.Mode.SrcIn);
                rb.SetTextColor(Android.Graphics.Color.White);
                rb.Checked = Service.AppSession.Data.LoginMethod == LoginMethod.Requirelogin;
                rb.Click += RbLogin_Click;

                _loginMethodGroup.AddView(rb);

                //append fingerprint
                rb = new AppCompatRadioButton(this)
                {
                    LayoutParameters = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                    Id = View.GenerateViewId(),
                    Text = textProvider.GetText(LoginMethod.Biometriclogin.ToString()),
                    Tag = LoginMethod.Biometriclogin.ToString(),
                    TextSize = (float)16.0
                };
                (rb.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin = 0;
                rb.ButtonDrawable.SetColorFilter(Android.Graphics.Color.White, Android.Graphics.PorterDuff.Mode.SrcIn);
                rb.SetTextColor(Android.Graphics.Color.White);
                rb.Checked = Service.AppSession.Data.LoginMethod == LoginMethod.Biometriclogin;
                rb.Click += RbLogin_Click;

                _loginMethodGroup.AddView(rb);
            }
        }

        /// <summary>
        /// Acts only if the tapped button ended up checked. The language change needs a fresh
        /// process, so the app relaunches itself: an alarm fires the launch intent 100 ms after the
        /// current wall-clock time, and Exit(0) then ends the process.
        /// </summary>
        private void Rb_Click(object sender, EventArgs e)
        {
            if (((AppCompatRadioButton)sender).Checked)
            {
                // Language
                var lang = ((AppCompatRadioButton)sender).Tag.ToString();
                ViewModel.ChooseLanguageCommand.Execute(lang);

                try
                {
                    if (BaseContext != null)
                    {
                        if (BaseContext.PackageManager != null)
                        {
                            // This is the intent Android uses to start the app from the launcher.
                            var mStartActivity = BaseContext.PackageManager.GetLaunchIntentForPackage(BaseContext.PackageName);
                            if (mStartActivity != null)
                            {

                                var mPendingIntentId = 223344;
                                // CancelCurrent drops any pending intent already made with this
                                // request code, so only the latest relaunch stays scheduled.
                                var mPendingIntent = PendingIntent.GetActivity(BaseContext, mPendingIntentId, mStartActivity, PendingIntentFlags.CancelCurrent);

                                var mgr = (AlarmManager)BaseContext.GetSystemService(AlarmService);
                                mgr.Set(AlarmType.Rtc, Java.Lang.JavaSystem.CurrentTimeMillis() + 100, mPendingIntent);

                                Java.Lang.JavaSystem.Exit(0);
                            }
                            else
                            {
                                // On each failure path, ChooseLanguageCommand has already run.
                                // Only the restart is skipped, and the app keeps running.
                                Android.Util.Log.Error("Language", "Was not able to restart application, mStartActivity null");
                            }
                        }
                        else
                        {
                            Android.Util.Log.Error("Language", "Was not able to restart application, PM null");
                        }
                    }
                    else
                    {
                        Android.Util.Log.Error("Language", "Was not able to restart application, Context null");
                    }
                }
                catch (Exception)
                {
                    Android.Util.Log.Error("Language", "Was not able to restart application");
                }
            }
        }

        /// <summary>
        /// Permanentlogin and Requirelogin go through SetLoginMethodInternal; Biometriclogin first checks
        /// that the device can scan a fingerprint and that a scan passes, then asks for
        /// credentials.
        /// </summary>
        private async void RbLogin_Click(object sender, EventArgs e)
        {
            var res = Mvx.IoCProvider.Resolve<IMvxTextProvider>();

            if (((AppCompatRadioButton)sender).Tag.ToString() == LoginMethod.Permanentlogin.ToString() )
            {
                await SetLoginMethodInternal(res, LoginMethod.Permanentlogin);
            }
            else if (((AppCompatRadioButton)sender).Tag.ToString() == LoginMethod.Requirelogin.ToString())
            {
                await SetLoginMethodInternal(res, LoginMethod.Requirelogin);
            }
            else if (((AppCompatRadioButton)sender).Tag.ToString() == LoginMethod.Biometriclogin.ToString())
            {
                // The description is shown before the checks, and each failure path below rebuilds
                // the group, which hides it again unless biometric login is already saved.
                _biometricsSafeDescription.Visibility = ViewStates.Visible;

                //fingerprint
                var isAvailable = await CrossFingerprint.Current.IsAvailableAsync(true);
                if (!isAvailable)
                {
                    DisplayAlert(res.GetText("Alert_SystemMsg"), res.GetText("AppSettings_NotAvailableBiometricsError"));
                    AddLoginMethodSettings();
                    return;
                }

                var authRequestConfig = new AuthenticationRequestConfiguration(res.GetText("Fingerprint_Title"), res.GetText("Fingerprint_Message"))
                {
                    CancelTitle = res.GetText("Alert_Cancel")
                };

                // This shows the system fingerprint prompt, using the localized title, message and
                // cancel text.
                var result = await CrossFingerprint.Current.AuthenticateAsync(authRequestConfig);

                if (result.Authenticated)
                {
                    // The dialog's first command gets the entered UserName and Password and runs
                    // ChooseLoginMethodCommand on a worker thread. Its result is then reported
                    // through the MessageLoginMethodInteraction handler in OnCreate. The second
                    // command shows the turn-on error and rebuilds the group on the main thread.
                    new AlertFingerPrintLogin(
                    new MvxCommand<AlertViewModel>(vm =>
                    {
                        Task.Run(async () =>
                        {
                            await ViewModel.ChooseLoginMethodCommand.ExecuteAsync(new Tuple<LoginMethod, string, string, bool>(LoginMethod.Biometriclogin, vm.UserName, vm.Password, false));
                        });
                    }),
                    new MvxCommand<AlertViewModel>((AlertViewModel vm) =>
                    {
                        Task.Run(() =>
                        {
                            DisplayAlert(res.GetText("Alert_SystemMsg"), res.GetText("AppSettings_TurnOnBiometricsError"));

                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                AddLoginMethodSettings();
                            });
                        });
                    })).Show(SupportFragmentManager, "AlertFingerPrintlogin");
                }
                else
                {
                    // A failed or cancelled scan leaves the saved method unchanged and restores
                    // the buttons.
                    DisplayAlert(res.GetText("Alert_SystemMsg"), res.GetText("AppSettings_AuthorizeBiometricsError"));
                    AddLoginMethodSettings();
                }
            }
        }

        /// <summary>
        /// Leaving Biometriclogin asks for credentials again when the app-verifyloginmethod property
        /// parses as true; a missing or unparsable value counts as false and the change is applied
        /// with no credentials.
        /// </summary>
        private async System.Threading.Tasks.Task SetLoginMethodInternal(IMvxTextProvider res, LoginMethod loginMethod)
        {
            // This stays false unless the property is exactly "true" or "false" in any letter
            // case. Anything else, including null, leaves it false.
            bool verifyLoginMethod = false;
            bool.TryParse(Mvx.IoCProvider.Resolve<BrariFen.Mobile.Client.Core.Configuration.IPropertyReader>().GetProperty("app-verifyloginmethod"),
                out verifyLoginMethod);

            _biometricsSafeDescription.Visibility = ViewStates.Gone;

            // For example, moving from Biometriclogin to Requirelogin with the property set to
            // "true" opens the credentials dialog. Moving from Permanentlogin never opens it.
            if (verifyLoginMethod && Service.AppSession.Data.LoginMethod == LoginMethod.Biometriclogin)
            {
                new AlertFingerPrintLogin(
                    new MvxCommand<AlertViewModel>(vm =>
                    {
                        Task.Run(async () =>
                        {
                            await ViewModel.ChooseLoginMethodCommand.ExecuteAsync(new Tuple<LoginMethod, string, string, bool>(loginMethod, vm.UserName, vm.Password, true));

                            // LoginMethodSetUpResult is read after the awaited command, so it
                            // reflects this change. The alert key is chosen by method: a failed
                            // switch to Requirelogin shows "AppSettings_TurnOnRequireLogin".
                            if (ViewModel.LoginMethodSetUpResult)
                            {
                                DisplayAlert(res.GetText("Alert_SystemMsg"), res.GetText(loginMethod == LoginMethod.Permanentlogin ? "AppSettings_AuthorizePermanentAccept" : "AppSettings_AuthorizeRequireloginAccept"));
                            }
                            else
                            {
                                DisplayAlert(res.GetText("Alert_SystemMsg"), res.GetText(loginMethod == LoginMethod.Permanentlogin ? "AppSettings_TurnOnPermanentLogin" : "AppSettings_TurnOnRequireLogin"));
                            }

                            //refresh user setting
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                // The group is rebuilt whether or not the change succeeded, so the
                                // checked button matches the saved method.
                                AddLoginMethodSettings();
                            });
                        });
                    }),
                    new MvxCommand<AlertViewModel>((AlertViewModel vm) =>
                    {
                        Task.Run(() =>
                        {
                            DisplayAlert(res.GetText("Alert_SystemMsg"), res.GetText(loginMethod == LoginMethod.Permanentlogin ? "AppSettings_TurnOnPermanentLogin" : "AppSettings_TurnOnRequireLogin"));

                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                AddLoginMethodSettings();
                            });
                        });
                    })).Show(SupportFragmentManager, "AlertFingerPrintlogin");
            }
            else
            {
                // Without verification, the change runs directly with null credentials.
                await ViewModel.ChooseLoginMethodCommand.ExecuteAsync(new Tuple<LoginMethod, string, string, bool>(loginMethod, null, null, false));
            }
        }

        private void Back_Click(object sender, EventArgs e)
        {
            // Navigation back is left to the view model, and the command is not awaited.
            ViewModel.BackCommand.ExecuteAsync();
        }

        /// <summary>
        /// Shows a dialog fragment with the tag "alert" on this activity's fragment manager.
        /// </summary>
        private void DisplayAlert(string title, string message)
        {
            var alert = new Alert(title, message, true, false);

            alert.Show(this.SupportFragmentManager, "alert");
        }
    }
}
