/*
 * Manages push subscriptions. Subscribe and Unsubscribe add or remove Firebase Cloud Messaging
 * topics, SubscribeHub registers this device's FCM token with an Azure Notification Hub under a
 * set of tags, and UnsubscribeAll deletes the FCM instance id. The hub and handle from the last
 * SubscribeHub are kept so the next call can remove the old registrations first. Failures in the
 * first three methods are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Extensions;
using BrariFen.Mobile.Client.Core.Service;
using Firebase.Iid;
using Firebase.Messaging;
using WindowsAzure.Messaging;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public class NotificationService : INotificationService
    {
        private NotificationHub _hub;
        private string _pnsHandle;
        private ILogService _log;
        private string ksNews = "KS_NEWS";
        private string casNews = "CAS_NEWS";
        private string lotNews = "LOT_NEWS";

        public NotificationService(ILogService log)
        {
            _log = log;
        }

        public async Task Subscribe(string topic)
        {
            try
            {
                // When languages are enabled and a language is set, news topics are limited to the
                // bare name or the current language's upper-cased suffix. For language "de",
                // KS_NEWS and KS_NEWS_DE are subscribed, while KS_NEWS_EN returns without
                // subscribing. Other topics pass unchanged. A null AppSession.Data ends in a
                // logged exception and no subscription.
                if (AppSession.Data.EnableLanguages && !string.IsNullOrEmpty(AppSession.Data.Language))
                {
                    if (topic.StartsWith(ksNews) || topic.StartsWith(casNews) || topic.StartsWith(lotNews))
                    {
                        var language = AppSession.Data.Language.ToUpper();
                        if (topic != ksNews && topic != casNews && topic != lotNews
                            && topic != ksNews + "_" + language
                            && topic != casNews + "_" + language
                            && topic != lotNews + "_" + language)
                        {
                            return;
                        }
                    }
                }

                await FirebaseMessaging.Instance.SubscribeToTopic(topic);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                Console.WriteLine(ex.ToString());
            }
        }

        public async Task Unsubscribe(string topic)
        {
            try
            {
                await FirebaseMessaging.Instance.UnsubscribeFromTopic(topic).AsAsync();
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                Console.WriteLine(ex.ToString());
            }
        }

        public void SubscribeHub(IList<string> topics)
        {
            try
            {
                // Old registrations are removed through the previous hub before it is replaced.
                if (_hub != null && _pnsHandle != null)
                {
                    _hub.UnregisterAll(_pnsHandle);
                }

                // Without hub settings, the name falls back to "test" and the connection is null.
                var hubName = AppSession.Data?.HubFeed?.HubName ?? "test";
                var connection = AppSession.Data?.HubFeed?.Connection;
                _hub = new NotificationHub(hubName, connection, Android.App.Application.Context);

                // Every registration carries the "default" tag plus the given topics. A null list
                // gives only "default".
                var tags = new List<string> { "default" };
                if (topics != null)
                {
                    tags.AddRange(topics);
                }

                var token = FirebaseInstanceId.Instance.Token;
                var registration = _hub.Register(token, tags.ToArray());
                _pnsHandle = registration.PNSHandle;
                // The template places the sender's messageParam into data.message of the FCM
                // payload, under the same tags.
                _hub.RegisterTemplate(_pnsHandle, "defaultTemplate", "{\"data\":{\"message\":\"$(messageParam)\"}}", tags.ToArray());
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                Console.WriteLine(ex.ToString());
            }
        }

        public void UnsubscribeAll()
        {
            // Not wrapped in try/catch, so failures reach the caller.
            FirebaseInstanceId.Instance.DeleteInstanceId();
        }
    }
}
