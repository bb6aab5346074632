/*
 * Keeps at most one view model in memory across an activity's save and restore, tagged with a
 * fresh GUID that is written into the saved bundle. GetAndClear always empties the slot and
 * returns the view model only when the bundle holds the latest key, so an older or unrelated
 * bundle gets null.
 */
using System;
using Android.OS;
using Android.Runtime;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    [Preserve(AllMembers = true)]
    public class OverrideSingleViewModelCache : IMvxSingleViewModelCache
    {
        private const string BundleCacheKey = "__mvxVMCacheKey";
        private string _currentCacheKey;
        private IMvxViewModel _viewModel;

        public void Cache(IMvxViewModel toCache, Bundle bundle)
        {
            // A null view model leaves any earlier cached view model and its key untouched.
            if (toCache == null)
                return;

            _currentCacheKey = Guid.NewGuid().ToString();
            _viewModel = toCache;
            bundle.PutString(BundleCacheKey, _currentCacheKey);
        }

        public IMvxViewModel GetAndClear(Bundle bundle)
        {
            var viewModel = _viewModel;
            _viewModel = null;

            var key = bundle?.GetString(BundleCacheKey, null);
            if (key != null && key == _currentCacheKey && viewModel != null)
            {
                return viewModel;
            }
            return null;
        }
    }
}
