/*
 * Converts MvvmCross visibility to Android ViewStates: Collapsed gives Gone, which frees the
 * view's layout space, Hidden gives Invisible, which keeps it, and any other value gives Visible.
 */
using Android.Views;
using MvvmCross.Platforms.Android;
using MvvmCross.UI;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class MvxDroidVisibility : IMvxNativeVisibility
    {
        public object ToNative(MvxVisibility visibility)
        {
            switch (visibility)
            {
                case MvxVisibility.Collapsed:
                    return ViewStates.Gone;
                case MvxVisibility.Hidden:
                    return ViewStates.Invisible;
            }
            return ViewStates.Visible;
        }
    }
}
