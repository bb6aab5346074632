/*
 * Shows a login dialog that asks for a user name and a password and passes the results back
 * through an AlertViewModel. All labels come from localized texts. OnCreateView inflates the
 * layout, finds the widgets, wires both buttons and the keyboard Done action, then calls Refresh
 * to set the texts. OK copies the two entered values into the model and runs its Ok command with
 * the model as parameter; Cancel runs the Cancel command itself. Closing the dialog any other way
 * reaches OnDetach, which runs Cancel only when neither button was tapped.
 */
using System;
using MvvmCross.Localization;
using MvvmCross.Commands;
using BrariFen.Mobile.Client.Core.ViewModels.Control;
using Android.App;
using Android.Runtime;

namespace BrariFen.Mobile.Client.Droid.Control
{
    [Register("BrariFen.Mobile.Client.Droid.Control.AlertFingerPrintLogin")]
    public class AlertFingerPrintLogin : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Set by both buttons, so OnDetach runs Cancel only when the dialog closed without them,
        /// for example by the back key.
        /// </summary>
        private volatile bool _clicked = false;

        private AlertViewModel _vm = new AlertViewModel();

        private Android.Widget.Button _okbutton = null;
        private Android.Widget.Button _cancelbutton = null;

        private Android.Widget.TextView _titleView = null;
        private Android.Widget.TextView _userNameView = null;
        private Android.Widget.TextView _passwordView = null;
        private Android.Widget.EditText _userNameEdit = null;
        private Android.Widget.EditText _passwordEdit = null;

        public AlertFingerPrintLogin() : base ()
        {
            // With this constructor alone, OK only closes the dialog and Cancel stays null.
            VM.Ok = new MvxCommand(() => { Dismiss(); });
        }

        public AlertFingerPrintLogin(IMvxCommand ok, IMvxCommand cancel = null) : this()
        {
            VM.Ok = ok;
            VM.Cancel = cancel;
        }

        public AlertViewModel VM
        {
            get
            {
                return _vm;
            }
            set
            {
                _vm = value;
                Refresh();
            }
        }

        /// <summary>
        /// Both read the edit fields directly, so they need OnCreateView to have run.
        /// </summary>
        public string UserName => _userNameEdit.Text;
        public string Password => _passwordEdit.Text;


        public IMvxLanguageBinder TextSource
        {
            get
            {
                return new MvxLanguageBinder("", "");
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            if (VM.Cancel != null && !_clicked)
            {
                VM.Cancel.Execute();
            }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Dialog.Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);
            // The no-title request must come before the dialog gets its content.
            var view = inflater.Inflate(Resource.Layout.alert_fingerprintlogin, container, true);

            _titleView = view.FindViewById<Android.Widget.TextView>(Resource.Id.alert_title);
            _userNameView = view.FindViewById<Android.Widget.TextView>(Resource.Id.alert_username);
            _passwordView = view.FindViewById<Android.Widget.TextView>(Resource.Id.alert_password);
            _userNameEdit = view.FindViewById<Android.Widget.EditText>(Resource.Id.alert_edit_username);

            _passwordEdit = view.FindViewById<Android.Widget.EditText>(Resource.Id.alert_edit_password);
            // Done on the password keyboard acts like tapping OK. The handler runs only after
            // OnCreateView, by which time _okbutton has been assigned below.
            _passwordEdit.EditorAction += (sender, e) =>
            {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    _okbutton.PerformClick();
                }
                else
                {
                    // Any other editor action is left to the default handling.
                    e.Handled = false;
                }
            };

            // The widget under alert_canceled serves as the OK button; Refresh gives it the
            // Alert_OK text.
            _okbutton = view.FindViewById<Android.Widget.Button>(Resource.Id.alert_canceled);
            _okbutton.Click += OKButtonClick;
            _cancelbutton = view.FindViewById<Android.Widget.Button>(Resource.Id.alert_cancel);
            _cancelbutton.Click += CancelButtonClick;

            Refresh();

            return view;
        }

        protected void Refresh()
        {
            // Ignores the model's Title and Text. Every label comes from a localized key, so the
            // dialog looks the same whatever model it holds.
            _titleView.Text = TextSource.GetText("Login_Fingerprint_Title");
            _okbutton.Text = TextSource.GetText("Alert_OK");
            _cancelbutton.Text = TextSource.GetText("Alert_Cancel");
            _userNameView.Text = TextSource.GetText("Login_Username");
            _passwordView.Text = TextSource.GetText("Login_Password");
        }

        public override void OnResume()
        {
            Dialog.Window.SetLayout(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
            this.SetStyle((int)DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
            base.OnResume();
        }

        private void OKButtonClick(object sender, EventArgs e)
        {
            _clicked = true;
            // The entered values go into the model before the command runs, and the model is the
            // command parameter, so a command can read them from its argument.
            VM.UserName = UserName;
            VM.Password = Password;
            VM.Ok.Execute(VM);
            Dismiss();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // Set before the command runs, so OnDetach does not run Cancel a second time after
            // Dismiss.
            _clicked = true;
            VM.Cancel?.Execute();
            Dismiss();
        }

        public override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unhooks both handlers, drops the OK command and marks the model as closed.
            if (disposing)
            {
                // The buttons exist only once the view was created.
                if (_okbutton != null)
                    _okbutton.Click -= OKButtonClick;
                if (_cancelbutton != null)
                    _cancelbutton.Click -= CancelButtonClick;
                VM.Ok = null;
                VM.Dissmissed = true;
            }
        }

        public override void Dismiss()
        {
            // Marks the model as closed before the base call starts the dismissal.
            if (VM != null)
            {
                VM.Dissmissed = true;
            }
            base.Dismiss();
        }
    }
}
