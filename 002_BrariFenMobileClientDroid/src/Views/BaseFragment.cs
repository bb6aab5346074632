using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace BrariFen.Mobile.Client.Droid.Views
{
    /// <summary>
    /// A fragment showing its view model through the bound layout FragmentLayoutId.
    /// </summary>
    public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected abstract int FragmentLayoutId { get; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return ((IMvxAndroidBindingContext)BindingContext).BindingInflate(FragmentLayoutId, null);
        }
    }
}
