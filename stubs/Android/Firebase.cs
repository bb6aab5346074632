// Android stand-in (plain replacement for the Firebase, Play services Tasks and Azure notification hub bindings, which can't be had here): they record what they are asked.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal readonly System.Threading.Tasks.Task<Java.Lang.Object> Inner;
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> inner) { Inner = inner; }
        /// <summary>
        /// Already completed with a null result, so awaiting a subscription never waits. Firebase's
        /// tasks finish only after the request to the server completes or fails.
        /// </summary>
        internal static Task Done() => new Task(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(null));
        public bool IsComplete => Inner.IsCompleted;
        public bool IsSuccessful => Inner.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
        public bool IsCanceled => Inner.IsCanceled;
        public Java.Lang.Object Result => Inner.Result;
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static System.Runtime.CompilerServices.TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Inner.GetAwaiter();
        public static System.Threading.Tasks.Task<Java.Lang.Object> AsAsync(this Android.Gms.Tasks.Task task) => task.Inner;
        public static async System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : Java.Lang.Object => (TResult)await task.Inner;
    }
}

namespace Firebase.Messaging
{
    // Topic subscriptions: Topics holds those in force, Requests every request ("subscribe X", "unsubscribe X").
    public class FirebaseMessaging : Java.Lang.Object
    {
        FirebaseMessaging() { }
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        public static readonly HashSet<string> Topics = new HashSet<string>();
        public static readonly List<string> Requests = new List<string>();

        public Android.Gms.Tasks.Task SubscribeToTopic(string topic)
        {
            lock (Requests) { Requests.Add("subscribe " + topic); Topics.Add(topic); }
            return Android.Gms.Tasks.Task.Done();
        }

        public Android.Gms.Tasks.Task UnsubscribeFromTopic(string topic)
        {
            lock (Requests) { Requests.Add("unsubscribe " + topic); Topics.Remove(topic); }
            return Android.Gms.Tasks.Task.Done();
        }
    }

    public class FirebaseMessagingService : Service
    {
        public FirebaseMessagingService() { }
        protected FirebaseMessagingService(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
        public virtual void OnDeletedMessages() { }
    }

    // A push message: its data, id and (when it has one) notification payload.
    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;
        public RemoteMessage(IDictionary<string, string> data, string messageId = null, Notification notification = null)
        {
            Data = data ?? new Dictionary<string, string>();
            MessageId = messageId;
            _notification = notification;
        }
        public IDictionary<string, string> Data { get; }
        public string MessageId { get; }
        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        FirebaseInstanceId() { }
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public static readonly List<string> Requests = new List<string>();
        // The device's push token (a new one after DeleteInstanceId).
        public string Token { get; set; } = "stand-in-token-" + Guid.NewGuid().ToString("N");
        public void DeleteInstanceId()
        {
            lock (Requests) Requests.Add("deleteInstanceId " + Token);
            Token = "stand-in-token-" + Guid.NewGuid().ToString("N");
        }
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();
        FirebaseAnalytics() { }
        // The events logged: name and parameters.
        public static readonly List<(string Name, Bundle Parameters)> Events = new List<(string, Bundle)>();
        public static string UserId { get; private set; }
        public static FirebaseAnalytics GetInstance(Context context) => Instance;
        public void LogEvent(string name, Bundle parameters) { lock (Events) Events.Add((name, parameters)); }
        public void SetUserId(string id) => UserId = id;
    }
}

namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics : Java.Lang.Object
    {
        FirebaseCrashlytics() { }
        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<Java.Lang.Throwable> Exceptions = new List<Java.Lang.Throwable>();
        public static string UserId { get; private set; }
        public void Log(string message) { lock (Logs) Logs.Add(message); }
        public void SetUserId(string identifier) => UserId = identifier;
        public void RecordException(Java.Lang.Throwable throwable) { lock (Exceptions) Exceptions.Add(throwable); }
    }
}

namespace WindowsAzure.Messaging
{
    // Records the hub's registrations in Requests (nothing is sent).
    public class NotificationHub : Java.Lang.Object
    {
        public static readonly List<string> Requests = new List<string>();
        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            HubPath = notificationHubPath;
            ConnectionString = connectionString;
        }
        public string HubPath { get; }
        public string ConnectionString { get; }

        void Record(string what) { lock (Requests) Requests.Add(HubPath + ": " + what); }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            if (pnsHandle == null) throw new ArgumentException("pnsHandle");
            Record("register " + pnsHandle + " [" + string.Join(",", tags) + "]");
            return new Registration(pnsHandle, tags);
        }

        public TemplateRegistration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            if (pnsHandle == null) throw new ArgumentException("pnsHandle");
            Record("registerTemplate " + templateName + " " + template + " [" + string.Join(",", tags) + "]");
            return new TemplateRegistration(pnsHandle, tags, templateName, template);
        }

        public void UnregisterAll(string pnsHandle) => Record("unregisterAll " + pnsHandle);
    }

    public class Registration : Java.Lang.Object
    {
        /// <summary>
        /// The id is a random Guid made locally on each call, while with the real hub it comes back
        /// from the service.
        /// </summary>
        internal Registration(string pnsHandle, string[] tags) { PNSHandle = pnsHandle; Tags = tags; RegistrationId = Guid.NewGuid().ToString(); }
        public string PNSHandle { get; }
        public string[] Tags { get; }
        public string RegistrationId { get; }
    }

    public class TemplateRegistration : Registration
    {
        internal TemplateRegistration(string pnsHandle, string[] tags, string name, string template) : base(pnsHandle, tags) { Name = name; Template = template; }
        public string Name { get; }
        public string Template { get; }
    }
}
