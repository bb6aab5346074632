/*
 * Sends analytics events to Firebase Analytics, and sends log lines and exceptions to Firebase
 * Crashlytics and to logcat under the tag TELRAVEX. Each public method catches its own exceptions
 * and writes them to the console, so logging never throws into its caller. Event names pass
 * through FixEventId before sending, and the analytics instance is fetched for the current top
 * activity on every call.
 */
using Android.OS;
using BrariFen.Mobile.Client.Core.Service;
using Firebase.Analytics;
using Firebase.Crashlytics;
using System;
using System.Collections.Generic;
using Java.Lang;
using System.Text.RegularExpressions;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public class LogService : ILogService
    {
        /// <summary>
        /// Sends the event with no parameters.
        /// </summary>
        public void LogEvent(string eventId) { LogEvent(eventId, null); }

        /// <summary>
        /// Wraps one name/value pair in a dictionary and sends it like any other event.
        /// </summary>
        public void LogEvent(string eventId, string paramName, string value) { LogEvent(eventId, new Dictionary<string, string> { { paramName, value } }); }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            try
            {
                eventId = FixEventId(eventId);
                var analytics = FirebaseAnalytics.GetInstance(Helper.CurrentActivity);
                if (parameters == null)
                {
                    analytics.LogEvent(eventId, null);
                    return;
                }
                Bundle bundle = new Bundle();
                // Every parameter is stored in the bundle as a string. A null dictionary skips the
                // bundle entirely.
                foreach(var kvp in parameters)
                {
                    bundle.PutString(kvp.Key, kvp.Value);
                }
                analytics.LogEvent(eventId, bundle);

            } catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Event names keep only letters, digits and underscore, up to 40 characters. Each run of
        /// other characters becomes one underscore. For example,
        /// "BrariFen.NotificationService_Received" becomes "BrariFen_NotificationService_Received"
        /// (37 characters, not cut). Null or blank names become "unknown".
        /// </summary>
        private string FixEventId(string eventId)
        {
            if (string.IsNullOrWhiteSpace(eventId))
                return "unknown";

            eventId = Regex.Replace(eventId, @"[^a-zA-Z0-9_]+", "_", RegexOptions.Compiled);
            return eventId.Substring(0, System.Math.Min(40, eventId.Length));
        }

        public void SetUserId(string userId, string username)
        {
            try
            {
                var analytics = FirebaseAnalytics.GetInstance(Helper.CurrentActivity);
                // Analytics always receives userId. Crashlytics gets the username only when it is
                // non-empty, so an empty username leaves its earlier id in place.
                analytics.SetUserId(userId);
                
                if(!string.IsNullOrEmpty(username))
                {
                    FirebaseCrashlytics.Instance.SetUserId(username);
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
        }

        public void Info(string msg)
        {
            try
            {
                // Goes both to the Crashlytics log that is attached to later reports and to
                // logcat.
                FirebaseCrashlytics.Instance.Log(msg);
                global::Android.Util.Log.Info("TELRAVEX", msg);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
        }

        public void Error(System.Exception ex)
        {
            try
            {
                // Wraps the managed exception as a Java Throwable so Crashlytics records it as a
                // non-fatal report. The stack trace is also written to logcat.
                FirebaseCrashlytics.Instance.RecordException(Throwable.FromException(ex));
                global::Android.Util.Log.Error("TELRAVEX", ex.Message + "\r\n" + ex.StackTrace);
            }
            catch (System.Exception eex)
            {
                System.Console.WriteLine(eex.ToString());
            }
        }
    }
}
