// AndroidHost (stand-in for the phone): the system's part and no more. It starts the app as
// Android does (the [Application] class, then the MainLauncher activity), runs the activities'
// lifecycle, hands intents to activities or prints them, delivers pushes and broadcasts, and reads
// typed commands (see Run) that act on the screen and print what it shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using Firebase.Messaging;
using MvvmCross.Platforms.Android.Core;
using Newtonsoft.Json.Linq;

namespace AndroidHost
{
    public sealed class Host : IDisposable
    {
        readonly MainLoop _loop = new MainLoop();
        readonly List<Activity> _stack = new List<Activity>();
        readonly StringBuilder _events = new StringBuilder();
        readonly Assembly _app;
        bool _processRunning;

        public Host(Assembly app)
        {
            _app = app;
            // A phone that is held upright, with its keyboard closed and no pending intents.
            Application.Context.Resources.Configuration.Orientation = Orientation.Portrait;
            Window.SoftInputHeight = 0;
            PendingIntent.CancelAll();
        }

        public MainLoop Loop => _loop;
        public Activity Top => _loop.Invoke(() => _stack.LastOrDefault());
        public List<Intent> StartedIntents { get; } = new List<Intent>();

        void Event(string line)
        {
            lock (_events) _events.AppendLine(line);
        }

        /// <summary>A new app process: the application object, then the launcher activity.</summary>
        public void Start()
        {
            _loop.Invoke(() => { Launch(null); return true; });
            _loop.Settle();
        }

        /// <summary>Starts the process, then the launcher activity, or the intent of the alarm it was started for.</summary>
        void Launch(PendingIntent alarm)
        {
            StartProcess();
            if (alarm != null)
                alarm.Send();
            else
                StartActivity(Application.Context.PackageManager.GetLaunchIntentForPackage(Application.Context.PackageName));
        }

        void StartProcess()
        {
            NewProcess();
            // Single throws unless exactly one type carries [Application], whereas Android runs an
            // app with no such class on the default Application.
            var application = (Application)Activator.CreateInstance(_app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            _processRunning = true;
        }

        /// <summary>What a process holds in memory starts over; files stay.</summary>
        void NewProcess()
        {
            // The app's own files folder exists on a phone from the install on.
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
            Application.StartActivityHandler = intent => _loop.Post(_ => StartActivity(intent), null);
            Application.FinishActivityHandler = activity => _loop.Post(_ => Destroy(activity), null);
            Application.MainThreadRunner = _loop.Run;
            Java.Lang.JavaSystem.ExitHandler = code =>
            {
                Event("process exited: " + code);
                Stop();
                // An alarm set before the exit starts its intent in a new process, as a phone's alarm service does.
                PendingIntent alarm;
                lock (AlarmManager.Alarms)
                {
                    // Only the last alarm set runs, right away and whatever its trigger time, and
                    // the rest are dropped; a phone's alarm service keeps each alarm and fires it
                    // at its own time.
                    alarm = AlarmManager.Alarms.LastOrDefault().Operation;
                    AlarmManager.Alarms.Clear();
                }
                if (alarm != null)
                    _loop.Post(_ => Launch(alarm), null);
            };
            foreach (var dialog in Dialog.OpenDialogs)
                dialog.Hide();
            MvxAndroidSetupSingleton.Reset();
            var core = typeof(BrariFen.Mobile.Client.Core.Service.AppSession);
            core.GetProperty("Data").SetValue(null, new BrariFen.Mobile.Client.Core.Service.AppSessionData());
            foreach (var flag in new[] { "IsAuthenticated", "ApiStarted", "IsRestored", "SubscribeLater" })
                core.GetProperty(flag).SetValue(null, false);
            core.GetProperty("IsAccountVisible").SetValue(null, true);
            var container = core.Assembly.GetType("BrariFen.Mobile.Client.Core.ViewModels.Main.MainContainerViewModel");
            container.GetField("_notif").SetValue(null, false);
            container.GetField("_url").SetValue(null, null);
            var guard = core.Assembly.GetType("BrariFen.Mobile.Client.Core.Service.Guard.AppGuard");
            (guard.GetField("_cancelationToken", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as CancellationTokenSource)?.Cancel();
            guard.GetField("_schedule", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            _app.GetType("BrariFen.Mobile.Client.Core.Proxy.DefaultRestClientFactory")?.GetField("_cookieContainer", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, new System.Net.CookieContainer());
        }

        /// <summary>The process ends: every activity goes away.</summary>
        public void Stop()
        {
            _loop.Invoke(() =>
            {
                // On Android, a process that exits or is killed runs no activity callbacks; here
                // each activity, top first, is paused, stopped and destroyed, and through Destroy
                // the one beneath is restarted and resumed before its own turn comes.
                foreach (var activity in _stack.AsEnumerable().Reverse().ToList())
                    Destroy(activity);
                _processRunning = false;
                return true;
            });
        }

        void StartActivity(Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                // An intent for no activity of the app is only recorded and printed, where Android
                // would hand it to another app or throw ActivityNotFoundException.
                StartedIntents.Add(intent);
                Event("intent: " + Describe(intent));
                return;
            }
            var singleTop = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
            // ClearTop: the activities over an existing one of that class go away.
            var existing = _stack.LastOrDefault(a => a.GetType() == type);
            if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && existing != null)
                foreach (var above in _stack.Skip(_stack.IndexOf(existing) + (singleTop ? 1 : 0)).Reverse().ToList())
                    Destroy(above);
            var top = _stack.LastOrDefault();
            if (top != null && top.GetType() == type && singleTop)
            {
                top.PerformPause();
                top.PerformNewIntent(intent);
                top.PerformResume();
                return;
            }
            top?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            _stack.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            top?.PerformStop();
        }

        void Destroy(Activity activity)
        {
            if (!_stack.Contains(activity))
                return;
            var wasTop = activity == _stack.Last();
            if (wasTop)
                activity.PerformPause();
            // This order differs from Android, where the activity beneath resumes before the
            // finishing one is stopped and destroyed; here the finishing one is stopped and
            // destroyed first.
            activity.PerformStop();
            activity.PerformDestroy();
            _stack.Remove(activity);
            if (wasTop && _stack.Count > 0)
            {
                _stack.Last().PerformRestart();
                _stack.Last().PerformResume();
            }
        }

        /// <summary>A turn of the phone: the orientation flips. The top activity gets the new configuration when it
        /// declares orientation changes, else it is made again with its saved state.</summary>
        void Rotate()
        {
            var config = Application.Context.Resources.Configuration;
            config.Orientation = config.Orientation == Orientation.Landscape ? Orientation.Portrait : Orientation.Landscape;
            var old = _stack.Last();
            // Only the Orientation flag is checked, whereas on Android an app targeting API level
            // 13 or higher keeps its activity through a turn only if it also declares ScreenSize.
            if (old.GetType().GetCustomAttribute<ActivityAttribute>()?.ConfigurationChanges.HasFlag(Android.Content.PM.ConfigChanges.Orientation) == true)
            {
                old.OnConfigurationChanged(new Configuration(config));
                old.Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
                return;
            }
            var state = new Bundle();
            old.PerformPause();
            old.PerformSaveInstanceState(state);
            old.PerformStop();
            old.PerformDestroy();
            var activity = (Activity)Activator.CreateInstance(old.GetType());
            activity.Intent = old.Intent;
            _stack[_stack.Count - 1] = activity;
            activity.PerformCreate(state);
            activity.PerformStart();
            activity.PerformResume();
        }

        readonly Dictionary<WebView, int> _scriptsSeen = new Dictionary<WebView, int>();

        /// <summary>The scripts the app sent to the page since the last command.</summary>
        void ReportScripts()
        {
            foreach (var web in WebViews())
            {
                string[] scripts;
                lock (web.Scripts) scripts = web.Scripts.ToArray();
                _scriptsSeen.TryGetValue(web, out var seen);
                foreach (var script in scripts.Skip(seen))
                    Event("page script: " + (script.Length > 300 ? script.Substring(0, 300) + "..." : script));
                _scriptsSeen[web] = scripts.Length;
            }
        }

        static string Describe(Intent intent)
        {
            var extras = intent.Extras?.KeySet().Select(k => $"{k}={Format(intent.Extras.GetStringArray(k) ?? (object)intent.Extras.Get(k))}");
            return intent + (extras != null && extras.Any() ? " extras: " + string.Join(", ", extras) : "");
        }

        static string Format(object value) => value is string[] array ? string.Join(",", array) : value is Intent inner ? "{" + Describe(inner) + "}" : value?.ToString();

        /// <summary>Runs one command and returns what it printed and what happened meanwhile.</summary>
        public string Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            string output;
            try
            {
                output = Execute(parts[0], parts.Length > 1 ? parts[1] : null, parts.Length > 2 ? parts[2] : null);
            }
            catch (Exception ex)
            {
                output = "error: " + (ex is TargetInvocationException tie ? tie.InnerException : ex).Message;
            }
            _loop.Invoke(() => { ReportScripts(); return true; });
            lock (_events)
            {
                output = _events + output;
                _events.Clear();
            }
            return output;
        }

        string Execute(string command, string arg, string rest)
        {
            switch (command)
            {
                case "screen": return _loop.Invoke(Screen);
                case "tap": return OnView(Join(arg, rest), view => { for (var v = view; v != null && !v.PerformClick(); v = v.Parent as View) { } });
                case "longtap": return OnView(Join(arg, rest), view => { for (var v = view; v != null && !v.PerformLongClick(); v = v.Parent as View) { } });
                case "tapoutside": return OnView(arg, view => { foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up }) view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, -1, -1, 0)); });
                case "type": return OnView(arg, view => ((TextView)view).Text = rest ?? "");
                case "ime": return OnView(arg, view => ((TextView)view).OnEditorAction(Android.Views.InputMethods.ImeAction.Done));
                case "back": return Act(() => { var dialog = Dialog.OpenDialogs.LastOrDefault(); if (dialog != null) dialog.OnBackPressed(); else _stack.Last().OnBackPressed(); });
                case "rotate": return Act(Rotate);
                case "fullscreen": return Act(() => WebViews().Last().EnterFullScreen());
                case "exitfullscreen": return Act(() => WebViews().Last().ExitFullScreen());
                case "keyboard": return Act(() => { Window.SoftInputHeight = int.Parse(arg); _stack.Last().Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout(); });
                case "js": return Js(arg, rest);
                case "link": return Act(() => WebViews().Last().FollowLink(arg));
                case "push": return Push(arg + (rest != null ? " " + rest : ""));
                case "opennotification": return Act(() => NotificationManager.Notifications.Single(n => n.Id == int.Parse(arg)).Notification.ContentIntent.Send());
                case "finger": Plugin.Fingerprint.DeviceFingerprint.Touch(arg == "ok"); _loop.Settle(); return "";
                case "broadcast": return Act(() => Broadcast(arg));
                case "restart": Stop(); Start(); return "";
                case "wait": Thread.Sleep(int.Parse(arg)); _loop.Settle(); return "";
                default: return $"unknown command: {command}\n";
            }
        }

        static string Join(string arg, string rest) => rest == null ? arg : arg + " " + rest;

        string Act(Action action)
        {
            _loop.Invoke(() => { action(); return true; });
            _loop.Settle();
            return "";
        }

        string OnView(string idName, Action<View> action) => Act(() => action(FindView(idName) ?? throw new InvalidOperationException($"no view {idName} on screen")));

        /// <summary>The top activity's window, then the dialogs over it.</summary>
        IEnumerable<View> Roots()
        {
            var roots = _stack.Skip(_stack.Count - 1).Select(a => a.Window.DecorView).ToList();
            roots.AddRange(Dialog.OpenDialogs.Select(d => d.Window.DecorView));
            return roots;
        }

        /// <summary>The view with that id name, else the one showing that text, topmost first.</summary>
        View FindView(string idName)
        {
            var views = Roots().Reverse().SelectMany(Visible).ToList();
            return views.FirstOrDefault(v => IdName(v) == idName) ?? views.FirstOrDefault(v => v is TextView text && text.Text == idName);
        }

        IEnumerable<WebView> WebViews() => _stack.Count == 0 ? new WebView[0] : Visible(_stack.Last().Window.DecorView).OfType<WebView>();

        static string IdName(View view) => view.Id > 0 ? view.Context?.Resources.GetResourceEntryName(view.Id) ?? Application.Context.Resources.GetResourceEntryName(view.Id) : null;

        /// <summary>The views a person sees: shown ones, and of a drawer layout only its open drawers.</summary>
        static IEnumerable<View> Visible(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (!(view is ViewGroup group) || view is WebView)
                yield break;
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (group is DrawerLayout drawers && i > 0 && !drawers.IsDrawerOpen(child))
                    continue;
                foreach (var visible in Visible(child))
                    yield return visible;
            }
        }

        string Screen()
        {
            var text = new StringBuilder();
            var dialogs = Dialog.OpenDialogs;
            var fullScreen = WebViews().Select(w => w.FullScreenView).Where(v => v != null).ToList();
            foreach (var root in Roots())
            {
                var dialog = dialogs.FirstOrDefault(d => d.Window.DecorView == root);
                text.AppendLine(dialog == null ? "activity: " + _stack.Last().GetType().Name : "dialog: " + (dialog.Owner ?? dialog).GetType().Name);
                foreach (var view in Visible(root))
                {
                    var id = IdName(view);
                    var line = new StringBuilder();
                    if (view is TextView textView && !string.IsNullOrEmpty(textView.Text))
                        line.Append($" \"{textView.Text}\"");
                    if (view is CompoundButton button)
                        line.Append(button.Checked ? " [x]" : " [ ]");
                    if (view is WebView web)
                        line.Append(" url=" + web.Url);
                    if (view is ProgressBar progress)
                        line.Append($" progress={progress.Progress}");
                    if (fullScreen.Contains(view))
                        line.Append($" full screen, {Application.Context.Resources.Configuration.Orientation}, system ui 0x{(int)root.SystemUiVisibility:x}");
                    if (id != null || line.Length > 0)
                        text.AppendLine($"  {id ?? "-"} {view.GetType().Name}{line}");
                }
            }
            if (text.Length == 0)
                text.AppendLine("activity: (none)");
            lock (NotificationManager.Notifications)
                foreach (var (id, notification) in NotificationManager.Notifications)
                    text.AppendLine($"notification {id}: {notification}");
            lock (Firebase.Messaging.FirebaseMessaging.Topics)
                if (Firebase.Messaging.FirebaseMessaging.Topics.Count > 0)
                    text.AppendLine("topics: " + string.Join(", ", Firebase.Messaging.FirebaseMessaging.Topics.OrderBy(t => t)));
            return text.ToString();
        }

        /// <summary>The page raises a bridge event: the registered JavaScript interface is called on the page's thread.</summary>
        string Js(string name, string json)
        {
            var bridge = _loop.Invoke(() => WebViews().Last().JavascriptInterfaces.Values.First());
            var method = bridge.GetType().GetMethods().First(m => (m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? m.Name) == name);
            Task.Run(() => method.Invoke(bridge, method.GetParameters().Length == 0 ? new object[0] : new object[] { json })).Wait();
            _loop.Settle();
            return "";
        }

        /// <summary>A push message arrives at the app's messaging service, as the phone delivers it.</summary>
        string Push(string json)
        {
            var message = JObject.Parse(json);
            var data = message.Properties().Where(p => p.Name != "notification").ToDictionary(p => p.Name, p => p.Value.ToString());
            var notification = message["notification"] as JObject;
            var remote = new RemoteMessage(data, Guid.NewGuid().ToString(), notification == null ? null : new RemoteMessage.Notification((string)notification["title"], (string)notification["body"]));
            // No process is started first, unlike Broadcast and unlike Android, which creates the
            // Application before delivering a message to the service; a new service instance is
            // made for every push.
            var service = (FirebaseMessagingService)Activator.CreateInstance(_app.GetTypes().Single(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)));
            Task.Run(() => { service.OnCreate(); service.OnMessageReceived(remote); }).Wait();
            _loop.Settle();
            return "";
        }

        /// <summary>As on Android, a broadcast for a receiver of an app with no process running starts its process first.</summary>
        void Broadcast(string action)
        {
            var receivers = _app.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action))).ToList();
            if (receivers.Count > 0 && !_processRunning)
                StartProcess();
            var intent = new Intent(action);
            foreach (var type in receivers)
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent);
        }

        public void Dispose()
        {
            Stop();
            _loop.Dispose();
        }
    }
}
