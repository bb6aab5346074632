using System;
using Android.OS;
using Android.Views;
using BrariFen.Mobile.Client.Core.ViewModels;
using BrariFen.Mobile.Client.Droid.Control;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace BrariFen.Mobile.Client.Droid.Views
{
    /// <summary>
    /// A fragment showing its view model through the bound layout FragmentLayoutId; the view
    /// model's errors are shown in an alert while the view lives.
    /// </summary>
    public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : BaseViewModel
    {
        private IDisposable _errorToken;

        protected abstract int FragmentLayoutId { get; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            _errorToken = ViewModel.ErrorInteract.WeakSubscribe((s, e) => new Alert(ViewModel.TextSource.GetText("Msg_Ooops"), e.Value).Show(FragmentManager, "alert"));
            return ((IMvxAndroidBindingContext)BindingContext).BindingInflate(FragmentLayoutId, null);
        }

        public override void OnDestroyView()
        {
            _errorToken?.Dispose();
            base.OnDestroyView();
        }
    }
}
