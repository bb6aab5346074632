/*
 * Runs the login screen. OnCreate wires the views and subscribes to the view model's
 * MessageInteraction, whose handler maps each LoginViewInteractType to UI work posted to the main
 * thread: progress states through short-lived ProgressButton and ProgressButtonTwoFactor wrappers,
 * alerts, and slide transitions between the credentials and two-factor layouts. In biometric login
 * mode ShowBiometrics asks for a fingerprint and logs in with stored credentials. Showing the
 * two-factor layout starts a countdown thread that shares _resendCodeExpireTime and txtResendCode
 * with the main-thread updates it posts, until ClearExpireRoutine resets the resend link.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platforms.Android.Views;
using BrariFen.Mobile.Client.Droid.Assets.Text;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Content.PM;
using MvvmCross.ViewModels;
using MvvmCross;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using static Android.Widget.TextView;
using Android.Views;
using Google.Android.Material.TextField;
using AndroidX.Transitions;
using BrariFen.Mobile.Client.Core.ViewModels;
using BrariFen.Mobile.Client.Droid.Control;
using Android.Net.Sip;
using Android.Hardware.Biometrics;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using BrariFen.Mobile.Client.Core.Service;

namespace BrariFen.Mobile.Client.Droid.Views.Main
{
    /// <summary>
    /// Declaring orientation and screen size changes makes the activity handle rotation itself
    /// instead of being recreated, so its fields and current layout persist through it; NoHistory
    /// is false, so the activity stays in the back stack.
    /// </summary>
    [Activity(Theme = "@style/DaldarexTheme", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden, NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LoginActivity : BaseActivity<LoginModel>
    {
        /// <summary>
        /// Holds the weak subscription to MessageInteraction so it stays active for the activity's
        /// life.
        /// </summary>
        IDisposable _token;
        View btnLogin;
        View btnSendCode;
        View btnFingerprint;
        Android.Widget.TextView txtResendCode;
        Thread _resendCodeExpireRoutine;
        /// <summary>
        /// End of the code's validity in UTC, written by the countdown thread and read by the UI
        /// updates it posts.
        /// </summary>
        DateTime _resendCodeExpireTime;

        protected override int ActivityLayoutId => Resource.Layout.LoginLayout;

        /// <summary>
        /// This is async void, so the try/catch is where failures end up: any exception is logged,
        /// and a failure in logging itself is swallowed, so nothing propagates out of this method.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                var res = Mvx.IoCProvider.Resolve<MvvmCross.Localization.IMvxTextProvider>();
                // Xamarin.Essentials and the fingerprint plugin are set up before base.OnCreate,
                // and only when biometrics are enabled; the resolver lets the plugin find the
                // current activity to host its prompt.
                if (AppSession.Data.EnableBiometrics)
                {

                    Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                    CrossFingerprint.SetCurrentActivityResolver(() => Xamarin.Essentials.Platform.CurrentActivity);
                }

                ToolbarId = Resource.Id.toolbar_include;
                base.OnCreate(savedInstanceState);
                FindViewById<LinearLayout>(Resource.Id.loginRegistrationLink).Click += Registration_Click;
                this.btnLogin = FindViewById<View>(Resource.Id.btnLogin);
                this.btnSendCode = FindViewById<View>(Resource.Id.btnSendCode);
                txtResendCode = FindViewById<Android.Widget.TextView>(Resource.Id.resendTwoFactorCode);
                btnFingerprint = FindViewById<View>(Resource.Id.btnFingerprint);
                this.btnFingerprint.Click += BtnFingerprint_Click;

                // The keyboard Done action on the password field submits the login; for any other
                // action Handled is set to false, so Android's default handling still runs.
                FindViewById<EditText>(Resource.Id.editPassword).EditorAction += (sender, e) =>
                {
                    if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                    {
                        this.ViewModel.LoginClickedCommand.Execute();
                    }
                    else
                    {
                        e.Handled = false;
                    }
                };

                // Each message is dispatched on LoginViewInteractType as read when the handler
                // runs; MainThread.BeginInvokeOnMainThread runs the UI work on the UI thread
                // whatever thread raised the message.
                _token = this.ViewModel.MessageInteraction.WeakSubscribe((s, e) =>
                {
                    // A failed login ends both progress states and shows the view model's message
                    // in an alert.
                    if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.LoginError)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // ButtonFinished reads LoginViewInteractType when this posted action
                            // runs, so a later message can change what it sees.
                            new ProgressButton(this.btnLogin).ButtonFinished(ViewModel.LoginViewInteractType);
                        });
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new ProgressButtonTwoFactor(this.btnSendCode).ButtonFinished();
                        });
                        var alert = new Alert("", ViewModel.Message, true, false);
                        alert.Show(SupportFragmentManager, "alert");
                    }
                    else if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.StartLoginProgerss)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new ProgressButton(this.btnLogin).ButtonActivated();
                        });
                    }
                    else if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.StopLoginProgerss)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new ProgressButton(this.btnLogin).ButtonFinished(ViewModel.LoginViewInteractType);
                        });
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new ProgressButtonTwoFactor(this.btnSendCode).ButtonFinished();
                        });

                    }
                    else if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.WaitForTwoFactorCode)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new ProgressButton(this.btnLogin).ButtonFinished(ViewModel.LoginViewInteractType);

                            SwitchLayouts(Layouts.TwoFactor);
                        });

                    }
                    else if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.BackToLogin)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new ProgressButton(this.btnLogin).ButtonFinished(ViewModel.LoginViewInteractType);
                            SwitchLayouts(Layouts.Login);
                        });
                    }
                    else if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.StartSendCodeProgerss)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new ProgressButtonTwoFactor(this.btnSendCode).ButtonActivated();
                        });
                    }
                    else if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.StopSendCodeProgerss)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new ProgressButtonTwoFactor(this.btnSendCode).ButtonFinished();
                        });
                    }
                    else if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.ResendTwoFactorCode)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            new Alert("", ViewModel.Message, true, false).Show(SupportFragmentManager, "alert");
                            SwitchLayouts(Layouts.TwoFactor);
                        });
                    }
                    else if (this.ViewModel.LoginViewInteractType == LoginViewInteractType.TwoFactorCodeExpired)
                    {
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            SwitchLayouts(Layouts.Login);
                        });
                    }
                });

                FindViewById<ImageView>(Resource.Id.LoginBack).Click += Back_Click;

                // Resets the resend link and layout at startup. No countdown thread exists yet, so
                // the Abort call inside fails and the empty catch absorbs it; the UI reset is
                // requested before that call, so it still happens.
                ClearExpireRoutine();

                // Awaited last, so a fingerprint prompt appears only after all handlers and the
                // subscription are in place.
                await ShowBiometrics();
            }
            catch (Exception ex)
            {
                try
                {
                    Mvx.IoCProvider.Resolve<ILogService>().Error(ex);
                }
                catch
                {
                }
            }



        }

        /// <summary>
        /// Acts only when the saved login method is biometric. It hides the credential inputs and
        /// the fingerprint button, shows the fingerprint image and prompts; a successful scan
        /// copies the securely stored username and password into the view model and runs the login
        /// command, leaving the inputs hidden. Any other outcome falls through to restore the
        /// inputs and the button.
        /// </summary>
        async Task ShowBiometrics()
        {
            if (AppSession.Data.LoginMethod == LoginMethod.Biometriclogin)
            {
                TextInputLayout editUsernameLayout = FindViewById<TextInputLayout>(Resource.Id.editUsernameLayout);
                TextView textUsername = FindViewById<TextView>(Resource.Id.textUsername);
                EditText editUsername = FindViewById<EditText>(Resource.Id.editUsername);

                TextInputLayout editPasswordLayout = FindViewById<TextInputLayout>(Resource.Id.editPasswordLayout);
                TextView textPassword = FindViewById<TextView>(Resource.Id.textPassword);
                EditText editPassword = FindViewById<EditText>(Resource.Id.editPassword);
                ImageView imgFingerPrintSignIn = FindViewById<ImageView>(Resource.Id.imgFingerPrintSignIn);

                var res = Mvx.IoCProvider.Resolve<MvvmCross.Localization.IMvxTextProvider>();
                btnFingerprint.Visibility = ViewStates.Gone;

                editUsernameLayout.Visibility = ViewStates.Gone;
                textUsername.Visibility = ViewStates.Gone;

                editPasswordLayout.Visibility = ViewStates.Gone;
                editUsername.Visibility = ViewStates.Gone;
                textPassword.Visibility = ViewStates.Gone;
                editPassword.Visibility = ViewStates.Gone;

                imgFingerPrintSignIn.Visibility = ViewStates.Visible;

                // The true argument allows fallback to a device credential. If no sensor or
                // enrolment is found, no prompt appears and the fields come back as after a failed
                // scan.
                var fingerprintAvailable = await CrossFingerprint.Current.IsAvailableAsync(true);
                if (fingerprintAvailable == true)
                {
                    // The prompt's title, message and cancel label come from localized text keys.
                    var resFingerprint = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration(
                    res.GetText(null, null, "Fingerprint_Title"),
                    res.GetText(null, null, "Fingerprint_Message"))
                    {
                        CancelTitle = res.GetText(null, null, "Alert_Cancel")
                    });
                    if (resFingerprint.Authenticated == true)
                    {
                        // Credentials come from AppSession's secure storage, not from the hidden
                        // edit fields.
                        ViewModel.Username = AppSession.GetUserNameSecure();
                        ViewModel.Password = AppSession.GetPasswordSecure();

                        ViewModel.LoginClickedCommand.Execute();
                        return;
                    }
                }

                // Also reached after a failed or cancelled scan; the fingerprint button lets the
                // user retry through BtnFingerprint_Click.
                btnFingerprint.Visibility = ViewStates.Visible;

                editUsernameLayout.Visibility = ViewStates.Visible;
                textUsername.Visibility = ViewStates.Visible;
                editUsername.Visibility = ViewStates.Visible;

                editPasswordLayout.Visibility = ViewStates.Visible;
                textPassword.Visibility = ViewStates.Visible;
                editPassword.Visibility = ViewStates.Visible;

                imgFingerPrintSignIn.Visibility = ViewStates.Gone;
            }
        }

        async void BtnFingerprint_Click(object sender, EventArgs e)
        {
            await ShowBiometrics();
        }

        void Registration_Click(object sender, EventArgs e)
        {
            ViewModel.RegistrationCommand.ExecuteAsync();
        }

        /// <summary>
        /// Clears the countdown before the back command, so the resend link is reset.
        /// </summary>
        void Back_Click(object sender, EventArgs e)
        {
            ClearExpireRoutine();
            ViewModel.BackCommand.ExecuteAsync();
        }

        /// <summary>
        /// Views are looked up on every call. Each branch animates only when the target layout is
        /// currently hidden, so repeated calls do not replay the slide, but the TwoFactor branch
        /// always clears the code field and may restart the countdown.
        /// </summary>
        void SwitchLayouts(Layouts layouts)
        {
            View loginLayout = this.FindViewById<View>(Resource.Id.loginLayout);
            View twoFactorLayout = this.FindViewById<View>(Resource.Id.secondFactorLayout);
            ViewGroup container = (ViewGroup)this.FindViewById(Resource.Id.loginContainer);

            AndroidX.Transitions.Transition transition = null;
            switch (layouts)
            {
                case Layouts.Login:
                    // Coming back from the two-factor layout clears both credential fields, then
                    // runs a right-edge slide lasting 600 ms.
                    if (loginLayout.Visibility == ViewStates.Gone)
                    {
                        EditText editUsername = FindViewById<EditText>(Resource.Id.editUsername);
                        EditText editPassword = FindViewById<EditText>(Resource.Id.editPassword);
                        editUsername.Text = null;
                        editPassword.Text = null;


                        // BeginDelayedTransition must run before the visibility changes it
                        // animates, the code layout's Gone change included.
                        transition = new Slide((int)GravityFlags.Right);
                        transition.SetDuration(600);
                        transition.AddTarget(Resource.Id.secondFactorLayout);

                        transition.AddTarget(Resource.Id.loginLayout);
                        TransitionManager.BeginDelayedTransition(container, transition);
                        twoFactorLayout.Visibility = ViewStates.Gone;
                        loginLayout.Visibility = ViewStates.Visible;

                    }
                    break;
                case Layouts.TwoFactor:
                    // A countdown starts only for a known positive expiry; null or zero seconds
                    // leave the resend link as it is.
                    if (this.ViewModel.TwoFactorCodeExpiresInSecs.HasValue)
                    {
                        if (this.ViewModel.TwoFactorCodeExpiresInSecs.Value > 0)
                        {
                            // Runs first, so any earlier countdown thread is dropped from the
                            // field before the new one is stored.
                            ClearExpireRoutine();
                            _resendCodeExpireRoutine = new Thread(new ThreadStart(SetResendText));
                            _resendCodeExpireRoutine.Start();
                        }
                    }

                    EditText editCode = FindViewById<EditText>(Resource.Id.loginTwoFactorCode);
                    editCode.Text = null;

                    // Slides from the left edge over 600 ms, only when coming from the credentials
                    // layout.
                    if (loginLayout.Visibility == ViewStates.Visible)
                    {
                        transition = new Slide((int)GravityFlags.Left);
                        transition.SetDuration(600);
                        transition.AddTarget(Resource.Id.loginLayout);

                        transition.AddTarget(Resource.Id.secondFactorLayout);
                        TransitionManager.BeginDelayedTransition(container, transition);
                        loginLayout.Visibility = ViewStates.Gone;
                        twoFactorLayout.Visibility = ViewStates.Visible;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on the countdown thread. Once per second it posts an update that disables the
        /// resend link and shows the remaining time, computed when the update runs; "mm\\:ss" shows
        /// only minutes and seconds, so a remaining 90 seconds reads "01:30" and 3700 seconds reads
        /// "01:40". After the end time passes it calls ClearExpireRoutine to re-enable the link.
        /// </summary>
        void SetResendText()
        {
            // Value is read without a HasValue check; SwitchLayouts starts this thread only after
            // confirming a positive value.
            this._resendCodeExpireTime = DateTime.UtcNow.AddSeconds(this.ViewModel.TwoFactorCodeExpiresInSecs.Value);

            while (_resendCodeExpireTime > DateTime.UtcNow)
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.txtResendCode.Enabled = false;
                    this.txtResendCode.Text = string.Format(Texts.Login_ResendTwoFactorCodeWithExpires, (this._resendCodeExpireTime - DateTime.UtcNow).ToString("mm\\:ss"));
                });
                Thread.Sleep(1000);
            }

            ClearExpireRoutine();
        }

        /// <summary>
        /// Posts the UI reset first (switch to the credentials layout, re-enable the resend link,
        /// restore its default text), then aborts and clears the countdown thread; any exception
        /// from these steps is swallowed.
        /// </summary>
        void ClearExpireRoutine()
        {
            try
            {
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                {
                    SwitchLayouts(Layouts.Login);
                    this.txtResendCode.Enabled = true;
                    this.txtResendCode.Text = Texts.Login_ResendTwoFactorCode;
                });

                _resendCodeExpireRoutine.Abort();
                _resendCodeExpireRoutine = null;
            }
            catch { }
        }
    }

    /// <summary>
    /// Short-lived wrapper over the login button: each interaction creates a new one, which finds
    /// the spinner inside the button view and the fields and fingerprint button through the root
    /// view, so it keeps no state between calls.
    /// </summary>
    public class ProgressButton
    {
        ProgressBar _progressBar;
        EditText _editUsername;
        EditText _editPassword;
        View btnFingerprint;
        public ProgressButton(View view)
        {
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.loading_animationBtnLogin);
            _editUsername = view.RootView.FindViewById<EditText>(Resource.Id.editUsername);
            _editPassword = view.RootView.FindViewById<EditText>(Resource.Id.editPassword);
            btnFingerprint = view.RootView.FindViewById<View>(Resource.Id.btnFingerprint);
        }

        public void ButtonActivated()
        {
            _editUsername.Enabled = false;
            _editPassword.Enabled = false;
            _progressBar.Visibility = ViewStates.Visible;
            if (AppSession.Data.LoginMethod == LoginMethod.Biometriclogin)
            {
                btnFingerprint.Visibility = ViewStates.Gone;
            }
            _progressBar.Enabled = false;
        }

        /// <summary>
        /// Re-enables the fields and hides the spinner. In biometric mode the fingerprint button
        /// comes back except for StopLoginProgerss and WaitForTwoFactorCode; for example,
        /// LoginError or BackToLogin shows it again.
        /// </summary>
        public void ButtonFinished(LoginViewInteractType interactType)
        {
            _editUsername.Enabled = true;
            _editPassword.Enabled = true;
            _progressBar.Visibility = ViewStates.Gone;
            if (AppSession.Data.LoginMethod == LoginMethod.Biometriclogin)
            {
                if (interactType != LoginViewInteractType.StopLoginProgerss && interactType != LoginViewInteractType.WaitForTwoFactorCode)
                {
                    btnFingerprint.Visibility = ViewStates.Visible;
                }
            }
            _progressBar.Enabled = true;
        }
    }

    /// <summary>
    /// Same pattern for the two-factor send button: it disables the code field and shows the
    /// spinner while a code is sent, and reverses both when finished.
    /// </summary>
    public class ProgressButtonTwoFactor
    {
        ProgressBar _progressBar;
        EditText _editCode;
        public ProgressButtonTwoFactor(View view)
        {
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.loading_animationBtnSendCode);
            _editCode = view.RootView.FindViewById<EditText>(Resource.Id.loginTwoFactorCode);
        }

        public void ButtonActivated()
        {
            _editCode.Enabled = false;
            _progressBar.Visibility = ViewStates.Visible;
            _progressBar.Enabled = false;
        }

        public void ButtonFinished()
        {
            _editCode.Enabled = true;
            _progressBar.Visibility = ViewStates.Gone;
            _progressBar.Enabled = true;
        }
    }
}
