/*
 * Gives platform services the foreground activity that MvvmCross tracks, or null when the tracker
 * has none.
 */
using Android.App;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public static class Helper
    {
        public static Activity CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity;
    }
}
