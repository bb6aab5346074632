/*
 * Hands an e-mail to whichever app handles ACTION_SEND, filling in the recipient, subject and
 * body. Nothing happens when the recipient is null or empty, and a null subject or body becomes
 * empty text.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Webkit;
using Android.Views;
using BrariFen.Mobile.Client.Core.Service;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public class MailApi : IMailApi
    {
        public void Send(string to, string subject,string body)
        {
            if (!String.IsNullOrEmpty(to))
            {
                try
                {
                    Intent intent = new Intent(Intent.ActionSend);
                    intent.SetType("plain/text");
                    // NewTask is required because the activity is started from the application
                    // context, not from an activity.
                    intent.SetFlags(ActivityFlags.NewTask);
                    intent.PutExtra(Intent.ExtraEmail, new[] { to });
                    intent.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);
                    intent.PutExtra(Intent.ExtraText, body ?? string.Empty);
                    Application.Context.StartActivity(intent);
                }
                catch (Exception exc)
                {
                    // Failures, such as no app handling the intent, are written to the console and
                    // not rethrown.
                    System.Console.WriteLine(exc.Message);
                }
            }
        }
    }
}
