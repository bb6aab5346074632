// Android stand-in (plain replacement for Mono.Android, which can't be had here): Android.App (Application with the host hooks, Activity, Service, receivers, manifest attributes, PendingIntent, alarms, notifications, dialogs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute
{
    public string Name { get; set; }
    public string Label { get; set; }
    public string Icon { get; set; }
    public string Theme { get; set; }
    public bool AllowBackup { get; set; }
    public bool Debuggable { get; set; }
    public bool HardwareAccelerated { get; set; }
    public bool LargeHeap { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string Name { get; set; }
    public string Label { get; set; }
    public string Icon { get; set; }
    public string Theme { get; set; }
    public bool MainLauncher { get; set; }
    public bool NoHistory { get; set; }
    public bool Exported { get; set; }
    public LaunchMode LaunchMode { get; set; }
    public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
    public ConfigChanges ConfigurationChanges { get; set; }
    public SoftInput WindowSoftInputMode { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ServiceAttribute : Attribute
{
    public string Name { get; set; }
    public bool Enabled { get; set; } = true;
    public bool Exported { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class BroadcastReceiverAttribute : Attribute
{
    public string Name { get; set; }
    public bool Enabled { get; set; } = true;
    public bool Exported { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class IntentFilterAttribute : Attribute
{
    public IntentFilterAttribute(string[] actions) { Actions = actions; }
    public string[] Actions { get; }
    public string[] Categories { get; set; }
    public string DataScheme { get; set; }
    public string DataHost { get; set; }
    public string DataPath { get; set; }
    public string DataMimeType { get; set; }
    public int Priority { get; set; }
}

public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, NoInput = 3 }

// The application object. Its statics are the host's hooks.
public class Application : ContextWrapper
{
    static Application _current;

    public Application() { _current = this; }
    protected Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { _current = this; }

    // The application context (the last Application constructed; a plain one if none).
    public static Context Context => _current ??= new Application();

    // Host hook: receives every intent given to StartActivity (and PendingIntent.Send). Null: the intent is printed.
    public static Action<Intent> StartActivityHandler;
    // Runs work on the app's main thread; the host sets it to its own loop (default: at once).
    public static Action<Action> MainThreadRunner = action => action();
    // Host hook: receives every intent given to StartService. Null: the intent is printed.
    public static Action<Intent> StartServiceHandler;
    // Host hook: told when an activity calls Finish(). Null: printed.
    public static Action<Activity> FinishActivityHandler;

    // The app's Resource class (nested Layout, Id, String ...); found by reflection when not set.
    public static Type ResourceType
    {
        get => ResourceTable.ResourceType;
        set => ResourceTable.ResourceType = value;
    }

    internal static void Dispatch(Action<Intent> handler, string what, Intent intent)
    {
        if (handler != null) { handler(intent); return; }
        var parts = new[] { intent.Action, intent.DataString, intent.Component?.ClassName }.Where(p => !string.IsNullOrEmpty(p));
        Console.WriteLine(what + ": " + string.Join(" ", parts));
    }

    public virtual void OnCreate() { }
    public virtual void OnTerminate() { }
    public virtual void OnLowMemory() { }
    public virtual void OnConfigurationChanged(Configuration newConfig) { }
}

// An activity. The host drives its lifecycle through the public Perform* methods.
public class Activity : ContextWrapper
{
    Window _window;

    public Activity() { }
    protected Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

    public Intent Intent { get; set; }
    public string Title { get; set; }
    public Application Application => Application.Context as Application;
    public Window Window => _window ??= new Window(this);
    public IWindowManager WindowManager => WindowManagerImpl.Instance;
    public LayoutInflater LayoutInflater => LayoutInflater.From(this);
    public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
    public bool IsFinishing { get; private set; }
    public bool IsDestroyed { get; private set; }
    public View CurrentFocus => null;
    public void RunOnUiThread(Action action) => Application.MainThreadRunner(action);
    // The host sees the request code as the intent's extra "requestCode" and answers through PerformActivityResult.
    public void StartActivityForResult(Intent intent, int requestCode) { intent.PutExtra("requestCode", requestCode); StartActivity(intent); }

    // Searches the window's view tree (the content view and what is added to the decor view).
    public virtual View FindViewById(int id) => Window.FindViewById(id);
    public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

    public virtual void SetContentView(int layoutResID)
    {
        var content = Window.ContentParent;
        content.RemoveAllViews();
        LayoutInflater.Inflate(layoutResID, content, true);
    }

    public virtual void SetContentView(View view)
    {
        var content = Window.ContentParent;
        content.RemoveAllViews();
        content.AddView(view);
    }

    // Marks the activity finishing and tells Application.FinishActivityHandler.
    public virtual void Finish()
    {
        IsFinishing = true;
        if (Application.FinishActivityHandler != null) Application.FinishActivityHandler(this);
        else Console.WriteLine("finish: " + GetType().FullName);
    }

    protected virtual void OnCreate(Bundle savedInstanceState) { }
    protected virtual void OnPostCreate(Bundle savedInstanceState) { }
    protected virtual void OnRestart() { }
    protected virtual void OnStart() { }
    protected virtual void OnResume() { }
    protected virtual void OnPause() { }
    protected virtual void OnStop() { }
    protected virtual void OnDestroy() { }
    protected virtual void OnNewIntent(Intent intent) { }
    protected virtual void OnSaveInstanceState(Bundle outState) { }
    protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
    protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
    public virtual void OnBackPressed() => Finish();
    public virtual void OnConfigurationChanged(Configuration newConfig) { }
    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

    // Entry points for the host, standing in for the system's calls.
    public void PerformCreate(Bundle savedInstanceState)
    {
        Xamarin.Essentials.Platform.CurrentActivity = this;
        OnCreate(savedInstanceState);
        if (savedInstanceState != null) OnRestoreInstanceState(savedInstanceState);
        OnPostCreate(savedInstanceState);
    }
    public void PerformStart() => OnStart();
    public void PerformRestart() { OnRestart(); OnStart(); }
    public void PerformResume() { Xamarin.Essentials.Platform.CurrentActivity = this; OnResume(); }
    public void PerformPause() => OnPause();
    public void PerformStop() => OnStop();
    public void PerformDestroy() { IsDestroyed = true; OnDestroy(); }
    public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    public void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);
    public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
}

public class Service : ContextWrapper
{
    public Service() { }
    protected Service(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    public virtual void OnCreate() { }
    public virtual void OnDestroy() { }
}

public abstract class BroadcastReceiver : Java.Lang.Object
{
    protected BroadcastReceiver() { }
    protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    public abstract void OnReceive(Context context, Intent intent);
}

[Flags]
public enum PendingIntentFlags
{
    Mutable = 0x2000000, Immutable = 0x4000000, UpdateCurrent = 0x8000000, CancelCurrent = 0x10000000, NoCreate = 0x20000000, OneShot = 0x40000000,
}

// Keeps the intent it will start; Send() starts it as the system would. As on Android, asking
// again for an equal one (same request code and flags, an intent equal but for its extras) gives
// the one the system holds, with its first extras, unless UpdateCurrent or CancelCurrent says
// otherwise; a one-shot one is let go once sent.
public sealed class PendingIntent : Java.Lang.Object
{
    static readonly List<PendingIntent> Held = new List<PendingIntent>();
    const PendingIntentFlags How = PendingIntentFlags.UpdateCurrent | PendingIntentFlags.CancelCurrent | PendingIntentFlags.NoCreate;
    readonly Context _context;
    bool _sent;
    PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
    {
        _context = context; RequestCode = requestCode; Intent = new Intent(intent); Flags = flags;
    }
    public Intent Intent { get; private set; }
    public int RequestCode { get; }
    public PendingIntentFlags Flags { get; }

    public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
    {
        lock (Held)
        {
            var held = Held.FirstOrDefault(p => p.RequestCode == requestCode && (p.Flags & ~How) == (flags & ~How) && p.Intent.FilterEquals(intent));
            if (held != null && flags.HasFlag(PendingIntentFlags.CancelCurrent))
            {
                Held.Remove(held);
                held = null;
            }
            if (held != null)
            {
                if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    held.Intent = new Intent(intent);
                return held;
            }
            if (flags.HasFlag(PendingIntentFlags.NoCreate))
                return null;
            var created = new PendingIntent(context, requestCode, intent, flags);
            Held.Add(created);
            return created;
        }
    }

    // Host hook: a new phone holds none.
    public static void CancelAll() { lock (Held) Held.Clear(); }

    public void Send()
    {
        if (_sent && Flags.HasFlag(PendingIntentFlags.OneShot)) throw new InvalidOperationException("PendingIntent (one shot) already sent");
        _sent = true;
        if (Flags.HasFlag(PendingIntentFlags.OneShot))
            lock (Held) Held.Remove(this);
        (_context ?? Application.Context).StartActivity(Intent);
    }
}

public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

// Records the alarms set (the host may fire them).
public sealed class AlarmManager : Java.Lang.Object
{
    internal static readonly AlarmManager Instance = new AlarmManager();
    AlarmManager() { }
    public static readonly List<(AlarmType Type, long TriggerAtMillis, PendingIntent Operation)> Alarms = new List<(AlarmType, long, PendingIntent)>();
    public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) { lock (Alarms) Alarms.Add((type, triggerAtMillis, operation)); }
}

// A built notification: what its builder was given.
public class Notification : Java.Lang.Object
{
    public string ChannelId { get; internal set; }
    public string ContentTitle { get; internal set; }
    public string ContentText { get; internal set; }
    public string BigText { get; internal set; }
    public PendingIntent ContentIntent { get; internal set; }
    public int SmallIcon { get; internal set; }
    public Bitmap LargeIcon { get; internal set; }
    public int Color { get; internal set; }
    public bool AutoCancel { get; internal set; }
    public bool ShowWhen { get; internal set; } = true;
    public override string ToString() => ContentTitle + " - " + (BigText ?? ContentText);
}

public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

public class NotificationChannel : Java.Lang.Object
{
    public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
    public string Id { get; }
    public string Name { get; set; }
    public string Description { get; set; }
    public NotificationImportance Importance { get; set; }
}

// Records the channels created and the notifications shown (also for NotificationManagerCompat).
public sealed class NotificationManager : Java.Lang.Object
{
    internal static readonly NotificationManager Instance = new NotificationManager();
    NotificationManager() { }
    public static readonly List<NotificationChannel> Channels = new List<NotificationChannel>();
    // The notifications showing, in the order posted (a repost with the same id replaces in place).
    public static readonly List<(int Id, Notification Notification)> Notifications = new List<(int, Notification)>();

    public void CreateNotificationChannel(NotificationChannel channel)
    {
        lock (Channels) { Channels.RemoveAll(c => c.Id == channel.Id); Channels.Add(channel); }
    }

    public void Notify(int id, Notification notification)
    {
        lock (Notifications)
        {
            var i = Notifications.FindIndex(n => n.Id == id);
            if (i >= 0) Notifications[i] = (id, notification); else Notifications.Add((id, notification));
        }
    }

    public void Cancel(int id) { lock (Notifications) Notifications.RemoveAll(n => n.Id == id); }
    public void CancelAll() { lock (Notifications) Notifications.Clear(); }
}

// A dialog window. Showing dialogs are listed in OpenDialogs until dismissed.
public class Dialog : Java.Lang.Object
{
    static readonly List<Dialog> Open = new List<Dialog>();
    // The dialogs showing now, oldest first.
    public static IReadOnlyList<Dialog> OpenDialogs { get { lock (Open) return Open.ToArray(); } }

    Window _window;
    bool _cancelable = true;
    internal Action Dismissed, Canceled;

    public Dialog(Context context) { Context = context; }
    public Dialog(Context context, int themeResId) : this(context) { }

    public Context Context { get; }
    public Window Window => _window ??= new Window(Context);
    // The DialogFragment that shows this dialog, if any.
    public object Owner { get; internal set; }
    public bool IsShowing { get; private set; }
    public bool IsCancelable => _cancelable;
    public event EventHandler DismissEvent;
    public event EventHandler CancelEvent;

    public void SetCancelable(bool flag) => _cancelable = flag;
    public void SetCanceledOnTouchOutside(bool cancel) { }
    public virtual void SetContentView(View view) { Window.ContentParent.RemoveAllViews(); Window.ContentParent.AddView(view); }
    public virtual void SetContentView(int layoutResID) { Window.ContentParent.RemoveAllViews(); LayoutInflater.From(Context).Inflate(layoutResID, Window.ContentParent, true); }
    public T FindViewById<T>(int id) where T : View => (T)Window.FindViewById(id);

    public virtual void Show()
    {
        lock (Open) { if (IsShowing) return; IsShowing = true; Open.Add(this); }
    }

    public void Hide() { lock (Open) { IsShowing = false; Open.Remove(this); } }

    public virtual void Dismiss()
    {
        lock (Open) { if (!IsShowing) return; IsShowing = false; Open.Remove(this); }
        DismissEvent?.Invoke(this, EventArgs.Empty);
        Dismissed?.Invoke();
    }

    public virtual void Cancel()
    {
        CancelEvent?.Invoke(this, EventArgs.Empty);
        Canceled?.Invoke();
        Dismiss();
    }

    // The back key: cancels when cancelable.
    public virtual void OnBackPressed() { if (_cancelable) Cancel(); }
}
