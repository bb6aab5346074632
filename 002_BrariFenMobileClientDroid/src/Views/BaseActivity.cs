using System;
using Android.OS;
using BrariFen.Mobile.Client.Core.ViewModels;
using BrariFen.Mobile.Client.Droid.Control;
using MvvmCross.Platforms.Android.Views.AppCompat;
using MvvmCross.ViewModels;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace BrariFen.Mobile.Client.Droid.Views
{
    /// <summary>
    /// An activity showing its view model through the bound layout ActivityLayoutId, with the
    /// toolbar ToolbarId (set before OnCreate) as its action bar; the view model's errors are shown
    /// in an alert while the activity lives.
    /// </summary>
    public abstract class BaseActivity<TViewModel> : MvxAppCompatActivity<TViewModel> where TViewModel : BaseViewModel
    {
        private IDisposable _errorToken;

        protected abstract int ActivityLayoutId { get; }

        protected int ToolbarId { get; set; }

        protected Toolbar Toolbar { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(BindingInflate(ActivityLayoutId, null));
            _errorToken = ViewModel.ErrorInteract.WeakSubscribe((s, e) => new Alert(ViewModel.TextSource.GetText("Msg_Ooops"), e.Value).Show(SupportFragmentManager, "alert"));
            if (ToolbarId != 0)
            {
                Toolbar = FindViewById<Toolbar>(ToolbarId);
                if (Toolbar != null)
                    SetSupportActionBar(Toolbar);
            }
        }

        protected override void OnDestroy()
        {
            _errorToken?.Dispose();
            base.OnDestroy();
        }
    }
}
