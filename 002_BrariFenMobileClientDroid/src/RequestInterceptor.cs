/*
 * Decides for a requested url whether it loads as usual, is redirected, or is handed to another
 * app. Pdf links are redirected to Google's online document viewer, tel links open the dialer,
 * mailto links open a mail app and sms links open a messaging app. Every other url, and an empty
 * one, continues to load.
 */
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.Messenger;
using AndroidX.Browser.CustomTabs;
using Android.Content;
using Android.OS;
using Java.Net;
using Java.Security;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Service;
using Java.Util;
using MvvmCross.Base;

namespace BrariFen.Mobile.Client.Droid
{
    public class RequestInterceptor : IRequestInterceptor
    {
        private IMvxAndroidCurrentTopActivity _activity;

        public RequestInterceptor(IMvxAndroidCurrentTopActivity activity)
        {
            _activity = activity;
        }

        public ShouldInterceptResult ShouldIntercept(string requesturl = null)
        {
            if (string.IsNullOrEmpty(requesturl))
            {
                return ShouldInterceptResult.Contiue();
            }            
            // Keeps only scheme, user info, host and path, so the query is dropped before the PDF,
            // tel and mailto checks, and a mail address keeps its local part.
            var currenturl = new Uri(requesturl).GetComponents(UriComponents.Scheme | UriComponents.UserInfo | UriComponents.Host | UriComponents.Path, UriFormat.Unescaped);

            // Ignores case, and the query has already been stripped above, so a.pdf?x=1 also
            // counts as a pdf.
            if (currenturl.ToLower().EndsWith(".pdf"))
            {
                return HandlePdf(currenturl);                
            }

            // A case-sensitive prefix check on the stripped url. The dialer opens with the number
            // filled in and does not place the call.
            if (currenturl.StartsWith("tel:"))
            {
                Intent intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse(currenturl));
                _activity.Activity.StartActivity(intent);
                return ShouldInterceptResult.Handled();
            }

            if (currenturl.StartsWith("mailto:"))
            {
                // The SENDTO mailto selector limits the offered apps to mail clients, while the
                // SEND intent carries the recipient.
                Intent selectorIntent = new Intent(Intent.ActionSendto);
                selectorIntent.SetData(Android.Net.Uri.Parse("mailto:"));

                Intent emailIntent = new Intent(Intent.ActionSend);
                emailIntent.PutExtra(Intent.ExtraEmail, new string[] { requesturl.Substring("mailto:".Length).Split('?')[0] });
                emailIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                emailIntent.AddFlags(ActivityFlags.GrantWriteUriPermission);
                emailIntent.Selector = selectorIntent;
                
                // When no app resolves the mail intent, a plain view intent on the stripped url is
                // started instead.
                if (emailIntent.ResolveActivity(_activity.Activity.PackageManager) != null)
                {
                    _activity.Activity.StartActivity(emailIntent);
                }
                else
                {
                    Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(currenturl));
                    _activity.Activity.StartActivity(intent);
                }
                return ShouldInterceptResult.Handled();
            }

            // Checks the raw url rather than the stripped one, so the query holding the body is
            // still present.
            if (requesturl.StartsWith("sms:"))
            {
                Intent smsIntent = new Intent(Intent.ActionSendto);                
                // Splitting on both colon and question mark leaves the number second.
                // sms:123?body=hi gives 123, and sms:?body=hi gives an empty number, which opens
                // with no recipient.
                var num = requesturl.Split(":?".ToCharArray())[1];
                if (!string.IsNullOrEmpty(num))
                {
                    smsIntent.SetData(Android.Net.Uri.Parse("smsto:" + num));
                }
                else
                {
                    smsIntent.SetData(Android.Net.Uri.Parse("smsto:"));
                }
                if (requesturl.Contains("body="))
                {                    
                    // Takes the text after the first body= and url-decodes it, so body=hi%20there
                    // gives hi there.
                    string body = requesturl.Split("body=")[1];

                    try
                    {
                        // If decoding throws UnsupportedEncodingException, the still-encoded text
                        // is used.
                        body = URLDecoder.Decode(body, "UTF-8");
                    }
                    catch (Java.IO.UnsupportedEncodingException)
                    {
                    
                    }

                    if (!string.IsNullOrEmpty(body))
                    {
                        smsIntent.PutExtra("sms_body", body);
                    }
                }
                _activity.Activity.StartActivity(smsIntent);
                return ShouldInterceptResult.Handled();
            }

            return ShouldInterceptResult.Contiue();
        }

        private ShouldInterceptResult HandlePdf(string url)
        {
            // The stripped url is escaped into the viewer's url parameter and loaded in place of
            // the original.
            return ShouldInterceptResult.NavigateTo($"https://drive.google.com/viewerng/viewer?embedded=true&url={Uri.EscapeDataString(url)}");
        }


    }
}
