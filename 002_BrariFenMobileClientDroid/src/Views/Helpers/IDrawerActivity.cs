/*
 * Contract for an activity exposing its drawer layout and support action bar, with actions to
 * close drawers and hide the soft keyboard.
 */
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;

namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    public interface IDrawerActivity
    {
        DrawerLayout DrawerLayout { get; }
        ActionBar SupportActionBar { get; }
        void CloseDrawers();
        void HideSoftKeyboard();
    }
}
