// Android stand-in (plain replacement for the AndroidX bindings, which can't be had here): fragments and their manager, AppCompat, DrawerLayout, Core (notifications, permissions), Browser custom tabs, Transitions and plain layout containers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    // A fragment; its FragmentManager calls the lifecycle methods in Android's order.
    public class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0, Created = 1, ViewCreated = 2, Started = 3, Resumed = 4;
        internal int State;
        internal int ContainerId;
        internal Bundle SavedState;

        public Fragment() { }
        protected Fragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        /// <summary>
        /// Falls back to Application.Context for a fragment with no activity, unlike AndroidX,
        /// where Resources goes through RequireContext and throws for a fragment that is not
        /// attached.
        /// </summary>
        public Resources Resources => (Activity ?? Application.Context).Resources;
        public View View { get; internal set; }
        public FragmentManager FragmentManager { get; internal set; }
        public FragmentManager ParentFragmentManager => FragmentManager ?? throw new InvalidOperationException("Fragment " + this + " not associated with a fragment manager.");
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        public bool IsAdded => Activity != null && FragmentManager != null && FragmentManager.Contains(this);
        public bool IsResumed => State == Resumed;
        public bool IsVisible => IsAdded && View != null && View.IsShown;
        /// <summary>
        /// This also falls back to Application.Context, while AndroidX throws when asked for the
        /// inflater of a fragment that is not attached to a host.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(Activity ?? Application.Context);
        public FragmentActivity RequireActivity() => Activity ?? throw new InvalidOperationException("Fragment " + this + " not attached to an activity.");
        public Context RequireContext() => RequireActivity();

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        internal virtual View PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle saved) => OnCreateView(inflater, container, saved);
        internal virtual void AttachView(View view, ViewGroup container) { if (view != null && container != null && view.Parent == null) container.AddView(view); }
        internal virtual void DetachView() { if (View?.Parent is ViewGroup p) p.RemoveView(View); }
        internal virtual void AfterStart() { }
        internal virtual void BeforeStop() { }
    }

    // A fragment showing a Dialog (listed in Dialog.OpenDialogs while shown).
    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0, StyleNoTitle = 1, StyleNoFrame = 2, StyleNoInput = 3;
        bool _cancelable = true;
        bool _dismissed;

        public DialogFragment() { }
        protected DialogFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Dialog Dialog { get; private set; }
        public int Style { get; private set; }
        public int Theme { get; private set; }
        public bool Cancelable { get => _cancelable; set { _cancelable = value; Dialog?.SetCancelable(value); } }
        /// <summary>
        /// Only stores the values and nothing applies them to the dialog. In AndroidX, StyleNoTitle
        /// asks the dialog for no title, and StyleNoFrame or StyleNoInput with theme 0 picks a
        /// panel theme.
        /// </summary>
        public void SetStyle(int style, int theme) { Style = style; Theme = theme; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);

        public virtual void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual void Dismiss() => DismissInternal();
        public void DismissAllowingStateLoss() => DismissInternal();

        void DismissInternal()
        {
            if (_dismissed) return;
            _dismissed = true;
            if (FragmentManager != null && FragmentManager.Contains(this)) FragmentManager.BeginTransaction().Remove(this).Commit();
            else Dialog?.Dismiss();
        }

        internal override View PerformCreateView(LayoutInflater inflater, ViewGroup container, Bundle saved)
        {
            Dialog = OnCreateDialog(saved);
            Dialog.Owner = this;
            Dialog.SetCancelable(_cancelable);
            Dialog.Dismissed = () => { if (!_dismissed) DismissInternal(); };
            return base.PerformCreateView(LayoutInflater.From(Dialog.Context ?? Activity), null, saved);
        }
        internal override void AttachView(View view, ViewGroup container) { if (view != null && view.Parent == null) Dialog.SetContentView(view); }
        internal override void DetachView() => Dialog?.Dismiss();
        internal override void AfterStart() => Dialog?.Show();
        internal override void BeforeStop() => Dialog?.Hide();
    }

    public class FragmentActivity : Activity
    {
        FragmentManager _manager;
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public FragmentManager SupportFragmentManager => _manager ??= new FragmentManager(this);

        protected override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); SupportFragmentManager.DispatchState(Fragment.Created); }
        protected override void OnStart() { base.OnStart(); SupportFragmentManager.DispatchState(Fragment.Started); }
        protected override void OnResume() { base.OnResume(); SupportFragmentManager.DispatchState(Fragment.Resumed); }
        protected override void OnPause() { SupportFragmentManager.DispatchState(Fragment.Started); base.OnPause(); }
        protected override void OnStop() { SupportFragmentManager.DispatchState(Fragment.ViewCreated); base.OnStop(); }
        protected override void OnDestroy() { SupportFragmentManager.DispatchState(Fragment.Initializing); base.OnDestroy(); }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            foreach (var f in SupportFragmentManager.Fragments) { f.SavedState = new Bundle(); f.OnSaveInstanceState(f.SavedState); }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            foreach (var f in SupportFragmentManager.Fragments) f.OnConfigurationChanged(newConfig);
        }

        // Pops the fragment back stack first; with none, finishes.
        public override void OnBackPressed()
        {
            if (SupportFragmentManager.PopBackStackImmediate()) return;
            base.OnBackPressed();
        }
    }

    // Runs transactions at once: fragments are attached into the container view found by id and follow the activity's state.
    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<List<FragmentTransaction.Op>> _backStack = new List<List<FragmentTransaction.Op>>();
        int _hostState;

        internal FragmentManager(FragmentActivity activity) { _activity = activity; }

        public IList<Fragment> Fragments { get { lock (_added) return _added.ToList(); } }
        public int BackStackEntryCount { get { lock (_added) return _backStack.Count; } }
        internal bool Contains(Fragment f) { lock (_added) return _added.Contains(f); }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) { lock (_added) return _added.LastOrDefault(f => f.ContainerId == id); }
        public Fragment FindFragmentByTag(string tag) { lock (_added) return _added.LastOrDefault(f => f.Tag == tag); }
        public bool ExecutePendingTransactions() => false;
        /// <summary>
        /// Pops at once, whereas AndroidX only schedules the pop for the main thread and returns
        /// before it happens.
        /// </summary>
        public void PopBackStack() => PopBackStackImmediate();

        public bool PopBackStackImmediate()
        {
            lock (_added)
            {
                if (_backStack.Count == 0) return false;
                var ops = _backStack[_backStack.Count - 1];
                _backStack.RemoveAt(_backStack.Count - 1);
                foreach (var op in Enumerable.Reverse(ops))
                {
                    if (op.Remove) AddFragment(op.Fragment, op.ContainerId, op.Tag);
                    else RemoveFragment(op.Fragment, false);
                }
                return true;
            }
        }

        internal void Execute(List<FragmentTransaction.Op> ops, bool addToBackStack)
        {
            lock (_added)
            {
                var done = new List<FragmentTransaction.Op>();
                foreach (var op in ops)
                {
                    if (op.Replace)
                    {
                        foreach (var old in _added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList())
                        {
                            RemoveFragment(old, addToBackStack);
                            done.Add(new FragmentTransaction.Op { Remove = true, Fragment = old, ContainerId = old.ContainerId, Tag = old.Tag });
                        }
                    }
                    if (op.Remove) RemoveFragment(op.Fragment, addToBackStack);
                    else AddFragment(op.Fragment, op.ContainerId, op.Tag);
                    done.Add(op);
                }
                if (addToBackStack) _backStack.Add(done);
            }
        }

        void AddFragment(Fragment f, int containerId, string tag)
        {
            if (_added.Contains(f)) return;
            f.ContainerId = containerId;
            if (tag != null) f.Tag = tag;
            f.FragmentManager = this;
            _added.Add(f);
            MoveToState(f, _hostState);
        }

        void RemoveFragment(Fragment f, bool keepForBackStack)
        {
            if (!_added.Remove(f)) return;
            MoveToState(f, keepForBackStack ? Fragment.Created : Fragment.Initializing);
        }

        internal void DispatchState(int state)
        {
            lock (_added)
            {
                _hostState = state;
                foreach (var f in _added.ToList()) MoveToState(f, state);
            }
        }

        void MoveToState(Fragment f, int target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case Fragment.Initializing:
                        f.Activity = _activity; f.FragmentManager = this;
                        f.OnAttach(_activity);
                        f.OnCreate(f.SavedState);
                        break;
                    case Fragment.Created:
                        CreateView(f);
                        break;
                    case Fragment.ViewCreated:
                        f.OnStart();
                        f.AfterStart();
                        break;
                    case Fragment.Started:
                        f.OnResume();
                        break;
                }
                f.State++;
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case Fragment.Resumed: f.OnPause(); break;
                    case Fragment.Started: f.BeforeStop(); f.OnStop(); break;
                    case Fragment.ViewCreated: f.OnDestroyView(); f.DetachView(); f.View = null; break;
                    case Fragment.Created: f.OnDestroy(); f.OnDetach(); f.Activity = null; break;
                }
                f.State--;
            }
        }

        void CreateView(Fragment f)
        {
            ViewGroup container = null;
            if (f.ContainerId != 0)
                container = _activity.FindViewById(f.ContainerId) as ViewGroup
                    ?? throw new ArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + _activity.Resources.GetResourceEntryName(f.ContainerId) + ") for fragment " + f.GetType().Name);
            var view = f.PerformCreateView(LayoutInflater.From(_activity), container, f.SavedState);
            f.View = view;
            f.AttachView(view, container);
            if (view != null) f.OnViewCreated(view, f.SavedState);
            f.OnActivityCreated(f.SavedState);
            if (view != null) f.OnViewStateRestored(f.SavedState);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal sealed class Op
        {
            public bool Remove, Replace;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
        }

        readonly FragmentManager _manager;
        readonly List<Op> _ops = new List<Op>();
        bool _backStack, _committed;
        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        FragmentTransaction With(Op op) { _ops.Add(op); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) => With(new Op { Fragment = fragment, Tag = tag });
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(new Op { Fragment = fragment, ContainerId = containerViewId, Tag = tag });
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(new Op { Replace = true, Fragment = fragment, ContainerId = containerViewId, Tag = tag });
        public FragmentTransaction Remove(Fragment fragment) => With(new Op { Remove = true, Fragment = fragment, ContainerId = fragment.ContainerId, Tag = fragment.Tag });
        /// <summary>
        /// The name is dropped and the entry is unnamed, while AndroidX keeps the name on the back
        /// stack entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { _backStack = true; return this; }

        public int Commit()
        {
            if (_committed) throw new InvalidOperationException("commit already called");
            _committed = true;
            // Executes at once on the calling thread, so fragments are attached and brought to the
            // host's state before Commit returns. AndroidX only queues a committed transaction for
            // the main thread.
            _manager.Execute(_ops, _backStack);
            // Always 0. AndroidX returns the back stack entry's identifier when AddToBackStack was
            // called and a negative number otherwise.
            return 0;
        }
        public int CommitAllowingStateLoss() => Commit();
        /// <summary>
        /// Also accepts a transaction added to the back stack, which AndroidX's CommitNow rejects
        /// with an exception.
        /// </summary>
        public void CommitNow() => Commit();
    }
}

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        readonly AndroidX.AppCompat.Widget.Toolbar _toolbar;
        internal ActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { _toolbar = toolbar; }
        public string Title { get => _toolbar?.Title; set { if (_toolbar != null) _toolbar.Title = value; } }
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context c) : base(c) { }
        public Toolbar(Context c, IAttributeSet a) : base(c, a) { Title = Attr.Get(a, "title"); }
        public Toolbar(Context c, IAttributeSet a, int s) : base(c, a, s) { Title = Attr.Get(a, "title"); }
        protected Toolbar(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        public string Title { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int gravity) : base(WrapContent, MatchParent) { Gravity = gravity; }
            public LayoutParams(int width, int height) : base(width, height) { }
            public int Gravity { get; set; }
        }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context c) : base(c) { }
        public AppCompatImageView(Context c, IAttributeSet a) : base(c, a) { }
        public AppCompatImageView(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected AppCompatImageView(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context c) : base(c) { }
        public AppCompatImageButton(Context c, IAttributeSet a) : base(c, a) { }
        public AppCompatImageButton(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected AppCompatImageButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }

    public class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context c) : base(c) { }
        public AppCompatRadioButton(Context c, IAttributeSet a) : base(c, a) { }
        public AppCompatRadioButton(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected AppCompatRadioButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }
}

namespace AndroidX.AppCompat.Graphics.Drawable
{
    public class DrawerArrowDrawable : Android.Graphics.Drawables.Drawable
    {
        public const int ArrowDirectionLeft = 0, ArrowDirectionRight = 1, ArrowDirectionStart = 2, ArrowDirectionEnd = 3;
        public DrawerArrowDrawable(Context context) { }
        public int Direction { get; set; } = ArrowDirectionStart;
        public float Progress { get; set; }
        public bool VerticalMirror { get; private set; }
        public void SetVerticalMirror(bool verticalMirror) => VerticalMirror = verticalMirror;
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    // Children with layout_gravity start/end (left/right) are drawers; opening and closing tell the listeners at once.
    public class DrawerLayout : ViewGroup
    {
        public const int StateIdle = 0, StateDragging = 1, StateSettling = 2;
        readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();
        readonly HashSet<View> _open = new HashSet<View>();

        public DrawerLayout(Context c) : base(c) { }
        public DrawerLayout(Context c, IAttributeSet a) : base(c, a) { }
        public DrawerLayout(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected DrawerLayout(IntPtr h, JniHandleOwnership t) : base(h, t) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            var lp = Attr.Fill(new LayoutParams(0, 0), attrs);
            lp.Gravity = Attr.Gravity(Attr.Get(attrs, "layout_gravity"));
            return lp;
        }

        public void AddDrawerListener(IDrawerListener listener) { lock (_listeners) _listeners.Add(listener); }
        public void RemoveDrawerListener(IDrawerListener listener) { lock (_listeners) _listeners.Remove(listener); }
        IDrawerListener[] Listeners { get { lock (_listeners) return _listeners.ToArray(); } }

        View FindDrawer(int gravity)
        {
            // Layout direction is ignored and only the low three bits are compared.
            // GravityCompat.Start gives 8388611 & 7 = 3, so it always matches a left drawer, while
            // AndroidX resolves Start to the right side in a right-to-left layout.
            int side = gravity & 7;
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is View v && v.LayoutParameters is LayoutParams lp && side != 0 && (lp.Gravity & 7) == side) return v;
            return null;
        }

        View Drawer(int gravity) => FindDrawer(gravity) ?? throw new ArgumentException("No drawer view found with gravity " + (GravityFlags)gravity);

        public bool IsDrawerOpen(int drawerGravity) { var d = FindDrawer(drawerGravity); return d != null && IsDrawerOpen(d); }
        public bool IsDrawerOpen(View drawer) { lock (_open) return _open.Contains(drawer); }
        public void OpenDrawer(int gravity) => OpenDrawer(Drawer(gravity));
        public void CloseDrawer(int gravity) => CloseDrawer(Drawer(gravity));

        /// <summary>
        /// Any view is accepted and recorded as open, while AndroidX throws when the view is not a
        /// drawer child. Listeners are all called before this returns, not over the slide
        /// animation.
        /// </summary>
        public void OpenDrawer(View drawerView)
        {
            lock (_open) if (!_open.Add(drawerView)) return;
            foreach (var l in Listeners) { l.OnDrawerStateChanged(StateSettling); l.OnDrawerSlide(drawerView, 1f); l.OnDrawerOpened(drawerView); l.OnDrawerStateChanged(StateIdle); }
        }

        public void CloseDrawer(View drawerView)
        {
            lock (_open) if (!_open.Remove(drawerView)) return;
            foreach (var l in Listeners) { l.OnDrawerStateChanged(StateSettling); l.OnDrawerSlide(drawerView, 0f); l.OnDrawerClosed(drawerView); l.OnDrawerStateChanged(StateIdle); }
        }

        public void CloseDrawers() { View[] open; lock (_open) open = _open.ToArray(); foreach (var d in open) CloseDrawer(d); }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, int gravity) : base(width, height) { Gravity = gravity; }
            public int Gravity { get; set; }
        }

        public interface IDrawerListener
        {
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context c) : base(c) { }
        public CoordinatorLayout(Context c, IAttributeSet a) : base(c, a) { }
        public CoordinatorLayout(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected CoordinatorLayout(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context c) : base(c) { }
        public ViewPager(Context c, IAttributeSet a) : base(c, a) { }
        protected ViewPager(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context c) : base(c) { }
        public RecyclerView(Context c, IAttributeSet a) : base(c, a) { }
        public RecyclerView(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected RecyclerView(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }

    // Present because a Droid file imports AndroidX.Core.View.
    public static class ViewCompat
    {
        public static int GenerateViewId() => Android.Views.View.GenerateViewId();
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        // Every permission is granted on the stand-in device.
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        // Grants them all at once and calls OnRequestPermissionsResult.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray());
    }

    public class NotificationCompat : Java.Lang.Object
    {
        // Keeps what it is given; Build() returns a Notification holding it.
        public class Builder : Java.Lang.Object
        {
            readonly string _channel;
            string _title, _text;
            int _smallIcon, _color;
            Bitmap _largeIcon;
            Style _style;
            PendingIntent _contentIntent;
            bool _autoCancel, _showWhen = true;

            public Builder(Context context, string channelId) { _channel = channelId; }
            public Builder SetContentTitle(string title) { _title = title; return this; }
            public Builder SetContentText(string text) { _text = text; return this; }
            public Builder SetSmallIcon(int icon) { _smallIcon = icon; return this; }
            public Builder SetColor(int argb) { _color = argb; return this; }
            public Builder SetLargeIcon(Bitmap icon) { _largeIcon = icon; return this; }
            public Builder SetStyle(Style style) { _style = style; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _contentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _autoCancel = autoCancel; return this; }
            public Builder SetShowWhen(bool show) { _showWhen = show; return this; }

            public Notification Build()
            {
                var n = new Notification
                {
                    ChannelId = _channel, ContentTitle = _title, ContentText = _text, SmallIcon = _smallIcon, Color = _color, LargeIcon = _largeIcon,
                    ContentIntent = _contentIntent, AutoCancel = _autoCancel, ShowWhen = _showWhen,
                };
                _style?.Apply(n);
                return n;
            }
        }

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification n);
        }

        public class BigTextStyle : Style
        {
            string _bigText;
            public BigTextStyle BigText(string cs) { _bigText = cs; return this; }
            internal override void Apply(Notification n) => n.BigText = _bigText;
        }
    }

    // Posts to the NotificationManager's record (Android.App.NotificationManager.Notifications).
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        static readonly NotificationManagerCompat Instance = new NotificationManagerCompat();
        NotificationManagerCompat() { }
        public static NotificationManagerCompat From(Context context) => Instance;
        public void Notify(int id, Notification notification) => NotificationManager.Instance.Notify(id, notification);
        public void Cancel(int id) => NotificationManager.Instance.Cancel(id);
    }
}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsSession : Java.Lang.Object { internal CustomTabsSession() { } }

    public class CustomTabsActivityManager : Java.Lang.Object
    {
        public CustomTabsActivityManager(Activity parentActivity) { }
        public CustomTabsSession Session { get; } = new CustomTabsSession();
    }

    // LaunchUrl starts an ACTION_VIEW intent (marked with the custom-tabs session extra).
    public class CustomTabsIntent : Java.Lang.Object
    {
        public const string ExtraSession = "android.support.customtabs.extra.SESSION";
        CustomTabsIntent(Intent intent) { Intent = intent; }
        public Intent Intent { get; }
        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            context.StartActivity(Intent);
        }

        public class Builder : Java.Lang.Object
        {
            public Builder() { }
            public Builder(CustomTabsSession session) { }
            /// <summary>
            /// Ignores the session and stores the session extra as boolean true. AndroidX instead
            /// puts the session's binder, or a null binder, in a bundle under that key.
            /// </summary>
            public CustomTabsIntent Build() => new CustomTabsIntent(new Intent(Intent.ActionView).PutExtra(ExtraSession, true));
        }
    }
}

namespace AndroidX.Transitions
{
    public abstract class Transition : Java.Lang.Object
    {
        readonly List<int> _targets = new List<int>();
        public long Duration { get; private set; } = -1;
        public IList<int> TargetIds => _targets;
        public virtual Transition SetDuration(long duration) { Duration = duration; return this; }
        public virtual Transition AddTarget(int targetId) { _targets.Add(targetId); return this; }
    }

    public class Slide : Transition
    {
        public Slide() { }
        public Slide(int slideEdge) { SlideEdge = slideEdge; }
        public int SlideEdge { get; set; } = (int)GravityFlags.Bottom;
    }

    // Changes apply at once: nothing to animate.
    public class TransitionManager : Java.Lang.Object
    {
        public static void BeginDelayedTransition(ViewGroup sceneRoot) { }
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition) { }
    }
}
