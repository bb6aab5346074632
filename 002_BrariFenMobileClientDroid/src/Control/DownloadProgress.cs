/*
 * Shows a download dialog with a progress bar and a Cancel button, taking both of its texts from
 * localized keys. A caller creates it with an optional cancel action, which is wrapped in a
 * command. The caller then sets Progress as the download advances. Tapping Cancel runs that
 * action, if one was given, and then closes the dialog.
 */
using MvvmCross.Commands;
using MvvmCross.Localization;
using Android.App;
using Android.Runtime;
using System;

namespace BrariFen.Mobile.Client.Droid.Control
{
    [Register("BrariFen.Mobile.Client.Droid.Control.DownloadProgress")]
    public class DownloadProgress : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Stays null with the parameterless constructor, and then Cancel only closes the dialog.
        /// </summary>
        private IMvxCommand _cancel = null;
        private Android.Widget.Button _cancelbutton = null;
        private Android.Widget.ProgressBar _progress = null;

        public DownloadProgress() : base()
        {

        }
        public DownloadProgress(Action cancel) : this()
        {
            _cancel = new MvxCommand(cancel);
        }

        public IMvxLanguageBinder TextSource
        {
            get
            {
                return new MvxLanguageBinder("", "");
            }
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Dialog.Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);
            var view = inflater.Inflate(Resource.Layout.download, container, true);

            // The two text views are set once here and are not kept in fields.
            view.FindViewById<Android.Widget.TextView>(Resource.Id.download_title).Text = TextSource.GetText("Alert_SystemMsg");
            view.FindViewById<Android.Widget.TextView>(Resource.Id.updating_txt).Text = TextSource.GetText("Download");

            _cancelbutton = view.FindViewById<Android.Widget.Button>(Resource.Id.download_cancel);
            _cancelbutton.Click += CancelButtonClick;

            _progress = view.FindViewById<Android.Widget.ProgressBar>(Resource.Id.download_progress);

            return view;
        }

        public override void OnResume()
        {
            Dialog.Window.SetLayout(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
            this.SetStyle((int)DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
            base.OnResume();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            if (_cancel != null)
            {
                _cancel.Execute();
            }
            Dismiss();
        }

        /// <summary>
        /// Reads and writes the bar found in OnCreateView, so it can be used only after the view
        /// exists and, like any Android view, only from the UI thread.
        /// </summary>
        public int Progress
        {
            get
            {
                return _progress.Progress;
            }
            set
            {
                _progress.Progress = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unhooks the button and drops the cancel command once the dialog is disposed.
            if (disposing)
            {
                // The button exists only once the view was created.
                if (_cancelbutton != null)
                    _cancelbutton.Click -= CancelButtonClick;
                _cancel = null;
            }
        }


    }
}
