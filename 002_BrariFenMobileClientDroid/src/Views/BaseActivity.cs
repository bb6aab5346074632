using Android.OS;
using MvvmCross.Platforms.Android.Views.AppCompat;
using MvvmCross.ViewModels;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace BrariFen.Mobile.Client.Droid.Views
{
    /// <summary>
    /// An activity showing its view model through the bound layout ActivityLayoutId, with the
    /// toolbar ToolbarId (set before OnCreate) as its action bar.
    /// </summary>
    public abstract class BaseActivity<TViewModel> : MvxAppCompatActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected abstract int ActivityLayoutId { get; }

        protected int ToolbarId { get; set; }

        protected Toolbar Toolbar { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(BindingInflate(ActivityLayoutId, null));
            if (ToolbarId != 0)
            {
                Toolbar = FindViewById<Toolbar>(ToolbarId);
                if (Toolbar != null)
                    SetSupportActionBar(Toolbar);
            }
        }
    }
}
