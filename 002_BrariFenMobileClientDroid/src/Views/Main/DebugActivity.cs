/*
 * Shows a list of debug entries from the view model. On creation it subscribes to the view model's
 * message interaction and then runs the create command; each interaction rebuilds the list adapter
 * from ViewModel.Data on the main thread. DebugDataAdapter renders each DebugData as a heading and
 * subheading row.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Platforms.Android.Views;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Content.PM;
using BrariFen.Mobile.Client.Core.Service;
using static Android.Widget.TextView;
using Android.Views;
using BrariFen.Mobile.Client.Core.ViewData;
using MvvmCross.ViewModels;
using MvvmCross;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using BrariFen.Mobile.Client.Droid.Assets.Text;
using BrariFen.Mobile.Client.Core.ViewModels;
using BrariFen.Mobile.Client.Droid.Control;
using Android.Net.Sip;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Google.Android.Material.TextField;
using AndroidX.Transitions;

namespace BrariFen.Mobile.Client.Droid.Views.Main
{
    /// <summary>
    /// NoHistory keeps this activity out of the back stack once the user leaves it.
    /// </summary>
    [Activity(Theme = "@style/DaldarexTheme", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden, NoHistory = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class DebugActivity : BaseActivity<DebugViewModel>
    {
        IDisposable _token;
        string[] items;
        ListView mainDebugListview;

        protected override int ActivityLayoutId => Resource.Layout.DebugLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Assigned before base.OnCreate, so the base class sees this toolbar id during its own
            // creation.
            ToolbarId = Resource.Id.toolbar_include;
            base.OnCreate(savedInstanceState);

            FindViewById<ImageView>(Resource.Id.debugBack).Click += Back_Click;

            mainDebugListview = FindViewById<ListView>(Resource.Id.mainDebugListview);

            // Subscribing before the create command runs means an interaction raised by that
            // command is not missed; the token is held in a field so the weak subscription stays
            // alive as long as the activity.
            _token = this.ViewModel.MessageInteraction.WeakSubscribe((s, e) =>
            {
                // A fresh adapter over the current Data list replaces the old one each time, on
                // the UI thread as Android views require.
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => {
                    // UI interactions go here
                    mainDebugListview.Adapter = new DebugDataAdapter(this, ViewModel.Data);
                });
            });

            ViewModel.CreateActivityCommand.ExecuteAsync();
        }

        void Back_Click(object sender, EventArgs e)
        {
            ViewModel.BackCommand.ExecuteAsync();
        }
    }

    public class DebugDataAdapter : BaseAdapter<DebugData>
    {
        List<DebugData> items;
        Activity context;
        /// <summary>
        /// The list is stored by reference, so Count and rows follow that list object.
        /// </summary>
        public DebugDataAdapter(Activity context, List<DebugData> items) : base()
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override DebugData this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Reuses the recycled row view when one is given and only fills its two text views;
        /// inflation passes no parent.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.DebugLayoutItem, null);
            view.FindViewById<TextView>(Resource.Id.debugDebugInfo).Text = item.Heading;
            view.FindViewById<TextView>(Resource.Id.debugResultInfo).Text = item.SubHeading;
            return view;
        }
    }
}
