using Android.App;
using Android.OS;
using Android.Views;
using BrariFen.Mobile.Client.Core.ViewModels.Settings;

namespace BrariFen.Mobile.Client.Droid.Views.Settings
{
    /// <summary>
    /// The notification settings: groups of items that switch their topic on and off.
    /// </summary>
    [Activity(Theme = "@style/DaldarexTheme")]
    public class SettingsActivity : BaseActivity<SettingsViewModel>
    {
        protected override int ActivityLayoutId => Resource.Layout.SettingsLayout;

        protected override void OnCreate(Bundle bundle)
        {
            ToolbarId = Resource.Id.toolbar;
            base.OnCreate(bundle);
            FindViewById<View>(Resource.Id.settingsBack).Click += (s, e) => ViewModel.BackCommand.Execute();
        }
    }
}
