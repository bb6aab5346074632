/*
 * Opens the phone dialer with the given number parsed as a URI. The user still has to place the
 * call.
 */
using BrariFen.Mobile.Client.Core.Service;
using Android.Content;
using Android.Net;
using Android.App;
using Android.Telephony;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public class PhoneApi : IPhoneApi
    {
        public void Call(string supportPhone)
        {
            var intent = new Intent(Intent.ActionDial);
            intent.SetData(Uri.Parse(supportPhone));
            // NewTask is needed because the activity is started from the application context.
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
