/*
 * Shows a dialog for a required app update that the user cannot cancel. It has a title, release
 * notes and one button whose text comes from the "Msg_Update" language key. The default
 * constructor's Ok command only dismisses; the three-argument constructor fills title and notes
 * and installs the caller's command. OnCreateView inflates the layout, finds the three views and
 * fills them through Refresh, and setting VM later fills them again. Pressing the button runs
 * VM.Ok with the view model as its parameter and then dismisses, and each Dismiss call marks a
 * non-null view model as Dissmissed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using BrariFen.Mobile.Client.Core.ViewModels.Control;
using AndroidX.Fragment.App;
using MvvmCross.Commands;
using MvvmCross.Localization;

namespace BrariFen.Mobile.Client.Droid.Control
{
    [Register("BrariFen.Mobile.Client.Droid.Control.AlertMandatoryUpgrade")]
    public class AlertMandatoryUpgrade : DialogFragment
    {
        private AlertViewModel _vm;
        private Button _okbutton;
        private TextView _titleView;
        private TextView _releaseNotesView;

        public AlertMandatoryUpgrade()
        {
            _vm = new AlertViewModel();
            // Until the three-argument constructor replaces it, the command does nothing but close
            // the dialog.
            VM.Ok = new MvxCommand(() => { Dismiss(); });
        }

        public AlertMandatoryUpgrade(string title, string releaseNotes, IMvxCommand ok) : this()
        {
            VM.Title = title;
            VM.Text = releaseNotes;
            // The caller's command replaces the default one, but OKButtonClick still calls Dismiss
            // after running it, so the dialog closes either way.
            VM.Ok = ok;
        }

        public AlertViewModel VM
        {
            get { return _vm; }
            set
            {
                _vm = value;
                // Refresh writes to the views assigned in OnCreateView, so a new view model can
                // only be shown once those views exist.
                Refresh();
            }
        }

        /// <summary>
        /// A new binder with empty namespace and type names is built on every read; Refresh uses it
        /// only for the button text.
        /// </summary>
        public IMvxLanguageBinder TextSource => new MvxLanguageBinder("", "");

        public override void OnDetach()
        {
            base.OnDetach();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The fragment and the dialog both have the back key and outside touches disabled, so
            // the button is the only user action that closes the dialog.
            Cancelable = false;
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.SetCancelable(false);
            Dialog.SetCanceledOnTouchOutside(false);

            var view = inflater.Inflate(Resource.Layout.notupdatedweb, container, true);
            _titleView = view.FindViewById<TextView>(Resource.Id.msgBox_txtTitle);
            _releaseNotesView = view.FindViewById<TextView>(Resource.Id.productupdateinfo);
            _okbutton = view.FindViewById<Button>(Resource.Id.msgBox_btnOK);

            _okbutton.Click += OKButtonClick;

            Refresh();
            return view;
        }

        protected void Refresh()
        {
            _titleView.Text = VM.Title;
            _releaseNotesView.Text = VM.Text;
            _okbutton.Text = TextSource.GetText("Msg_Update");
        }

        public override void OnResume()
        {
            // WrapContent sizes the window to the inflated layout, and the transparent drawable
            // leaves only the layout's own background visible; both are applied before
            // base.OnResume runs.
            Dialog.Window.SetLayout(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            SetStyle(StyleNoFrame, Android.Resource.Style.Theme);
            base.OnResume();
        }

        void OKButtonClick(object sender, EventArgs e)
        {
            // The command receives the whole view model, and Dismiss follows even if the command
            // has already closed the dialog.
            VM.Ok.Execute(VM);
            Dismiss();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Unhooks the click handler and drops the command, then sets the same Dissmissed
                // flag that Dismiss sets.
                _okbutton.Click -= OKButtonClick;

                VM.Ok = null;
                VM.Dissmissed = true;
            }
        }
        
        public override void Dismiss()
        {
            // The flag is set before the base class closes the dialog.
            if (VM != null) VM.Dissmissed = true;
            base.Dismiss();
        }
    }
}
