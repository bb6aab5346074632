/*
 * Shows a modal dialog with a title, a message, an OK button and an optional Cancel button. Its
 * texts and commands live in an AlertViewModel, which the constructors fill before any view
 * exists. OnCreateView inflates the layout, finds the widgets and calls Refresh, which copies the
 * model's texts onto them and hides or wires the Cancel button. Tapping OK runs the model's Ok
 * command and then dismisses. Every other way the dialog leaves, including the Cancel button,
 * reaches OnDetach, which runs the Cancel command when one is set.
 */
using System;
using MvvmCross.Localization;
using MvvmCross.Commands;
using BrariFen.Mobile.Client.Core.ViewModels.Control;
using Android.App;
using Android.Runtime;

namespace BrariFen.Mobile.Client.Droid.Control
{
    [Register("BrariFen.Mobile.Client.Droid.Control.Alert")]
    public class Alert : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Set by the OK button, so OnDetach runs Cancel only when OK was not chosen.
        /// </summary>
        private volatile bool _clicked = false;

        private AlertViewModel _vm = new AlertViewModel();

        private Android.Widget.Button _okbutton = null;
        private Android.Widget.Button _cancelbutton = null;
        private Android.Widget.TextView _titleView = null;
        private Android.Widget.TextView _alertMsgView = null;

        public Alert() : base ()
        {

        }
        public Alert(string title, string text, bool okonly = true, bool autodismiss = false) : this()
        {
            VM.OKOnly = okonly;
            VM.Title = title;
            VM.Text = text;

            // Unless a later constructor replaces it, OK only closes the dialog.
            VM.Ok = new MvxCommand(() => { Dismiss(); });
        }
        public Alert(string title, string text, IMvxCommand ok) : this(title, text)
        {
            VM.Ok = ok;
        }

        /// <summary>
        /// Passes okonly as false, so Refresh shows the Cancel button and wires it. Cancel may stay
        /// null, and then closing runs no command.
        /// </summary>
        public Alert(string title, string text, string oklabel, string cancellabel, IMvxCommand ok, IMvxCommand cancel = null) : this(title,text,false,false)
        {
            VM.Ok = ok;
            VM.OkLabel = oklabel;
            VM.CancelLabel = cancellabel;
            VM.Cancel = cancel;
        }

        /// <summary>
        /// The setter refreshes the widgets at once, so a new model can be assigned only after
        /// OnCreateView has run.
        /// </summary>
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
        /// Each read builds a new binder. In this class it is used only for the default OK label.
        /// </summary>
        public IMvxLanguageBinder TextSource
        {
            get
            {
                return new MvxLanguageBinder("", "");
            }
        }

        /// <summary>
        /// Cancel runs on every detach when set, except after OK was tapped.
        /// </summary>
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
            // The feature request has to come before the dialog gets its content, so it runs
            // before inflating.
            Dialog.Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);
            var view = inflater.Inflate(Resource.Layout.alert, container, true);

            _titleView      = view.FindViewById<Android.Widget.TextView>(Resource.Id.alert_title);
            _alertMsgView   = view.FindViewById<Android.Widget.TextView>(Resource.Id.alert_msg);
            _okbutton       = view.FindViewById<Android.Widget.Button>(Resource.Id.alert_ok);
            _okbutton.Click += OKButtonClick;
            _cancelbutton = view.FindViewById<Android.Widget.Button>(Resource.Id.alert_cancel);
            // Runs after all four widgets are found, because Refresh writes to each of them.
            Refresh();
            
            return view;
        }

        protected void Refresh()
        {
            _titleView.Text = VM.Title;
            _alertMsgView.Text = VM.Text;

            // OK-only dialogs take the Cancel button out of the layout with Gone. Otherwise the
            // button gets its click handler here rather than in OnCreateView.
            if (VM.OKOnly)
            {
                _cancelbutton.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                _cancelbutton.Click += CancelButtonClick;
            }

            // A null Cancel label keeps the layout's text. A null OK label falls back to the
            // localized Alert_OK text.
            if (VM.CancelLabel != null)
            {
                _cancelbutton.Text = VM.CancelLabel;
            }

            if (VM.OkLabel != null)
            {
                _okbutton.Text = VM.OkLabel;
            } else
            {
                _okbutton.Text = TextSource.GetText("Alert_OK");
            }
        }

        public override void OnResume()
        {
            // Sizes the window to its content and makes the window background transparent, so only
            // the inflated layout is drawn.
            Dialog.Window.SetLayout(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
            this.SetStyle((int)DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
            base.OnResume();
        }

        private void OKButtonClick(object sender, EventArgs e)
        {
            // Set before the command runs, so the OnDetach that follows Dismiss skips Cancel.
            _clicked = true;
            VM.Ok.Execute();
            Dismiss();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // Does not run the Cancel command itself. Dismiss leads to OnDetach, which runs it
            // because _clicked is still false.
            Dismiss();
        }

        public override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unhooks both handlers so the buttons no longer point back at this dialog, drops the
            // OK command and marks the model as closed.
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
