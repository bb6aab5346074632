/*
 * Receives Firebase Cloud Messaging pushes and new registration tokens and turns pushes into
 * Android notifications. A message with a notification payload is shown with only its title and
 * body. A data-only message goes through more steps: MvvmCross is started, the fields are read
 * from the data map, marketing messages are dropped unless the user consented, the rest are shown,
 * and an analytics event is logged. Each shown notification takes its id from a static counter
 * that GetContentIntent also uses as its request code, and its tap reopens MainContainerActivity
 * with the message as JSON. After posting, delivery is reported through MessengerProxy.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service;
using Firebase.Messaging;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Core;
using Newtonsoft.Json;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    [Service]
    [IntentFilter(new[]{"com.google.firebase.MESSAGING_EVENT"})]
    [IntentFilter(new[]{ "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseNotificationService : FirebaseMessagingService
    {
        //// Just an identifier, could be any string
        const string TAG = "BrariFen.NotificationService";
        // Static, so ids keep rising across service instances within one process and each
        // notification gets its own slot instead of replacing the last one. It starts again at 0
        // when the process restarts.
        static int notificationId = 0;
        public override void OnMessageReceived(RemoteMessage message)
        {
            try {
                // Messages with a notification block pass no custom fields, so they get no url,
                // icon or request id and are never filtered as marketing.
                var notification = message.GetNotification();
                if (notification != null)
                {
                    global::Android.Util.Log.Debug(TAG, "Notification Message Body: " + message.GetNotification().Body);
                    SendNotification(notification.Title, notification.Body, null, null, null, null, null, false);
                }
                else
                {
                    // The data-only path can run with no UI started, so MvvmCross setup and its
                    // IoC container must be ready before the Resolve and AppSession calls below.
                    var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(this);
                    setup.EnsureInitialized();

                    // When a key is missing, TryGetValue sets the variable to null, so these empty
                    // defaults do not survive and later checks must accept null.
                    var subject = string.Empty; 
                    var body = string.Empty;
                    var messageUrl = string.Empty;
                    var icon = string.Empty;
                    var requestId = string.Empty;
                    var messageIsAnonymous = string.Empty;

                    message.Data.TryGetValue("Subject", out subject);
                    message.Data.TryGetValue("Body", out body);
                    message.Data.TryGetValue("MessageUrl", out messageUrl);
                    
                    var messageType = string.Empty;
                    message.Data.TryGetValue("MessageType", out messageType);

                    message.Data.TryGetValue("MessengerIsAnonymous", out messageIsAnonymous);
                    message.Data.TryGetValue("MessengerRequestId", out requestId);

                    // The icon may come under either "icon" or "Icon". The capitalized key is read
                    // only when the lower-case one is missing or empty.
                    message.Data.TryGetValue("icon", out icon);
                    if (string.IsNullOrEmpty(icon))
                    {
                        message.Data.TryGetValue("Icon", out icon);
                    }

                    var showNotification = true; 
                    // Marketing is sent either as the word, in any case, or as "0". Such messages
                    // are shown only when the session records consent, and a session with no data
                    // counts as no consent.
                    if ("marketing".Equals(messageType, StringComparison.InvariantCultureIgnoreCase) || "0".Equals(messageType, StringComparison.InvariantCultureIgnoreCase))
                    {
                        global::Android.Util.Log.Debug(TAG, "Marketing msg");

                        // The session may not be loaded when the app was not running, so it is
                        // restored from settings before consent is read.
                        if (!AppSession.IsRestored)
                        {
                            AppSession.Load(Mvx.IoCProvider.Resolve<Cheesebaron.MvxPlugins.Settings.ISettings>());
                        }

                        showNotification = AppSession.Data?.IsMarketingConsent ?? false;
                        global::Android.Util.Log.Debug(TAG, "Send msg? " + showNotification);
                    }

                    if (showNotification)
                    {
                        // Anonymity is true only for the text "true" in any case. A missing or
                        // other value means false.
                        SendNotification(subject, body, messageUrl, icon, message?.MessageId, messageType, requestId, "true".Equals(messageIsAnonymous, StringComparison.InvariantCultureIgnoreCase));
                    }

                    // The logger may not be registered in this process yet, so a new LogService is
                    // registered as the singleton for later resolves to share. The event is logged
                    // whether or not the notification was shown.
                    ILogService log;
                    Mvx.IoCProvider.TryResolve(out log);
                    if (log == null)
                    {
                        Mvx.IoCProvider.RegisterSingleton<ILogService>(new LogService());
                        Mvx.IoCProvider.TryResolve(out log);
                    }
                    log?.LogEvent("BrariFen.NotificationService_Received", new Dictionary<string, string>
                    {
                        {"MessageId", message?.MessageId },
                        {"Subject", subject },
                        {"MessageType", messageType },
                        {"Icon", icon },
                        {"ShowNotification", showNotification.ToString() }
                    });
                }
            } catch(Exception ex) {
                // Failures are only written to the Android log, so an exception before
                // SendNotification leaves the message unshown.
                global::Android.Util.Log.Error(TAG, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        void SendNotification(string title, string messageBody, string url, string iconname, string messageId, string messageType, string requestId, bool isAnonymous)
        {
            global::Android.Util.Log.Info(TAG, "SendNotification");

            var context = this;
            var notificationBuilder = new NotificationCompat.Builder(this, Constants.CHANNEL_ID);
            // The app icon is the default large icon. A given icon name replaces it with the
            // drawable chosen by EncodeIcon, and an unknown name maps back to the app icon.
            Bitmap bitmap = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.icon);
            global::Android.Util.Log.Info(TAG, "DecodeResource");
            if (!string.IsNullOrEmpty(iconname))
            {
                var resId= EncodeIcon(iconname);
                bitmap = BitmapFactory.DecodeResource(context.Resources, resId);
            }

            // AutoCancel removes the notification when tapped, and ShowWhen(false) hides the
            // timestamp. The content intent is built before notificationId advances, so its
            // request code equals the id passed to Notify.
            notificationBuilder.SetContentTitle(title)
                    .SetSmallIcon(Resource.Drawable.ic_stat_ic_notification)
                    .SetColor((int)Resources.GetColor(Resource.Color.notification_background_color))
                    .SetLargeIcon(bitmap)
                    .SetStyle(new NotificationCompat.BigTextStyle().BigText(messageBody))
                    .SetContentIntent(GetContentIntent<Core.ViewModels.Main.MainViewModel>(url, title, iconname, messageId, messageType, requestId, isAnonymous))
                    .SetContentText(messageBody)
                    .SetAutoCancel(true)
                    .SetShowWhen(false);

            // The id advances after posting, so the next notification neither replaces this one
            // nor reuses its pending-intent request code.
            NotificationManagerCompat.From(context).Notify(notificationId, notificationBuilder.Build());
            notificationId++;
            try
            {
                // Reports delivery for the request id, which is null for notification-payload
                // messages. If the proxy is not resolved or the call throws, the error is only
                // logged and the notification stays posted.
                MessengerProxy messengerProxy;
                Mvx.IoCProvider.TryResolve(out messengerProxy);
                messengerProxy.MobilePushDelivered(requestId, isAnonymous, true);
            }
            catch (Exception ex)
            {
                global::Android.Util.Log.Error(TAG, ex.Message);
            }
        }
        
        PendingIntent GetContentIntent<VM>(string url, string title, string icon, string messageId, string messageType, string requestId, bool isAnonymous) where VM : MvvmCross.ViewModels.IMvxViewModel
        {
            global::Android.Util.Log.Info(TAG, "GetContentIntent");

            // A null url becomes empty, so the serialized navigation parameter always carries a
            // string.
            url = url ?? string.Empty;

            var notification = JsonConvert.SerializeObject(new Core.ViewModels.Main.MainContainerViewModelNavParam
            {
                Url = url,
                Subject = title,
                Icon = icon,
                MessageId = messageId,
                MessageType = messageType,
                RequestId = requestId,
                IsAnonymous = isAnonymous
            });

            // The activity reads the JSON from the "tn" extra. SingleTop hands it to an existing
            // top instance as a new intent instead of stacking another one.
            Intent notificationIntent  = new Intent(this, typeof(BrariFen.Mobile.Client.Droid.Views.Main.MainContainerActivity));
            notificationIntent.AddFlags(ActivityFlags.SingleTop);
            notificationIntent.PutExtra("tn", notification);
			
            // With OneShot, this pending intent can be sent only once. The notification's id as
            // request code keeps each notification's own pending intent and extras.
            return PendingIntent.GetActivity(this, notificationId, notificationIntent, PendingIntentFlags.OneShot);
        }

        public override void OnNewToken(string token)
        {
            global::Android.Util.Log.Debug(TAG, "FCM token: " + token);

            // A token refresh may arrive while the app is not running, so MvvmCross and the
            // session are brought up first, as in OnMessageReceived.
            var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(this);
            setup.EnsureInitialized();
            if (!AppSession.IsRestored)
            {
                AppSession.Load(Mvx.IoCProvider.Resolve<Cheesebaron.MvxPlugins.Settings.ISettings>());
            }

            // Only an authenticated session passes its secure id to EnsureSubscribed. Otherwise
            // the new token is only logged.
            if (AppSession.IsAuthenticated)
            {
                Mvx.IoCProvider.Resolve<IUserProfileService>().EnsureSubscribed(AppSession.SecureId);
            }
        }
        
        // On API 21 or later this sets the builder color to 0x008000. On any version it returns
        // the app's mipmap icon.
        private int getNotificationIcon(NotificationCompat.Builder notificationBuilder)
        {
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                int color = 0x008000;
                notificationBuilder.SetColor(color);
                return Resource.Mipmap.icon;
            }
            return Resource.Mipmap.icon;
        }

        // Matches the icon name case-insensitively. Any other name gets the app icon. iconName must
        // not be null.
        public int EncodeIcon(string iconName)
        {
            switch (iconName.ToLowerInvariant())
            {
                case "casino":
                    return Resource.Drawable.ic_stat_casino;
                case "lottery":
                    return Resource.Drawable.ic_stat_lottery;
                case "sport":
                    return Resource.Drawable.ic_stat_sport;
                case "live":
                    return Resource.Drawable.ic_stat_live;
                default:
                    return Resource.Mipmap.icon;
            }
        }
    }
}
