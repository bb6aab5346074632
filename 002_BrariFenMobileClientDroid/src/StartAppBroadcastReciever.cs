/*
 * Starts MainContainerActivity whenever the system broadcasts that a package was added or removed
 * or that this app was replaced, ignoring the intent's contents.
 */
using Android.App;
using Android.Content;
using BrariFen.Mobile.Client.Droid.Views.Main;

namespace BrariFen.Mobile.Client.Droid
{
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { "android.intent.action.PACKAGE_ADDED" })]
    [IntentFilter(new[] { "android.intent.action.PACKAGE_REMOVED" })]
    [IntentFilter(new[] { "android.intent.action.MY_PACKAGE_REPLACED" })]
    public class StartAppBroadcastReciever : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Intent launchIntent = new Intent();
            launchIntent.SetClass(context, typeof(MainContainerActivity));
            // A receiver's context is not an activity, so Android requires NewTask to start an
            // activity from it.
            launchIntent.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(launchIntent);
        }
    }
}
