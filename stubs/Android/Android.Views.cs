// Android stand-in (plain replacement for Mono.Android, which can't be had here): Android.Views (View, ViewGroup, Window, MotionEvent, menus, flags). No drawing, no measuring.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views;

public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

[Flags]
public enum GravityFlags
{
    NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, FillHorizontal = 7, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80,
    FillVertical = 112, Fill = 119, RelativeLayoutDirection = 8388608, Start = 8388611, End = 8388613,
}

[Flags]
public enum SoftInput
{
    StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5,
    AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48,
}

[Flags]
public enum SystemUiFlags
{
    Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512, LayoutFullscreen = 1024,
    Immersive = 2048, ImmersiveSticky = 4096,
}

[Flags]
public enum StatusBarVisibility { Visible = 0, Hidden = 1 }

public enum WindowFeatures { NoTitle = 1, ActionBar = 8 }

public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, HoverMove = 7, Mask = 255 }

public sealed class MotionEvent : Java.Lang.Object
{
    float _x, _y;
    MotionEvent() { }
    /// <summary>
    /// metaState is ignored here, while Android's Obtain stores it in the event.
    /// </summary>
    public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
        new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _x = x, _y = y };
    public MotionEventActions Action { get; private set; }
    public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
    public long DownTime { get; private set; }
    public long EventTime { get; private set; }
    /// <summary>
    /// Raw coordinates equal GetX and GetY here. On Android, GetX/GetY are relative to the view
    /// receiving the event, while RawX/RawY are screen coordinates.
    /// </summary>
    public float RawX => _x;
    public float RawY => _y;
    public float GetX() => _x;
    public float GetY() => _y;
}

public interface IViewParent
{
    IViewParent Parent { get; }
    void RequestLayout();
}

public interface IMenuItem
{
    int ItemId { get; }
    string Title { get; }
    bool IsVisible { get; }
    bool IsChecked { get; }
}

public interface IMenu
{
    int Size();
    IMenuItem GetItem(int index);
    IMenuItem FindItem(int id);
}

public sealed class WindowInsets : Java.Lang.Object
{
    internal WindowInsets() { }
    public int StableInsetLeft { get; internal set; }
    public int StableInsetTop { get; internal set; }
    public int StableInsetRight { get; internal set; }
    public int StableInsetBottom { get; internal set; }
}

// A view: keeps its properties, raises its events when Perform*/Dispatch* is called.
public class View : Java.Lang.Object
{
    public void ClearFocus() { }
    public const int NoId = -1;
    static int _lastGeneratedId;

    IOnClickListener _onClick;
    IOnLongClickListener _onLongClick;
    IOnTouchListener _onTouch;
    IOnApplyWindowInsetsListener _onInsets;

    public View(Context context) : this(context, null, 0, 0) { }
    public View(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0) { }
    public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
    /// <summary>
    /// Only these few attributes are read. Padding, focusability and the other View attributes that
    /// Android reads from the layout keep their defaults here.
    /// </summary>
    public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
    {
        Context = context ?? Application.Context;
        if (attrs == null) return;
        if (Attr.Raw(attrs, "id") is string id) Id = Attr.Id(id);
        _visibility = Attr.Get(attrs, "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
        _enabled = Attr.Bool(attrs, "enabled", true);
        Alpha = Attr.Float(attrs, "alpha", 1f);
        ContentDescription = Attr.Get(attrs, "contentDescription");
        if (Attr.Get(attrs, "tag") is string tag) Tag = tag;
        // Only a resource reference starting with @ sets a background. A literal color value is
        // ignored here, whereas Android turns it into a ColorDrawable.
        if (Attr.Get(attrs, "background") is string bg && bg.StartsWith("@")) Background = new ResourceDrawable(Attr.Id(bg));
    }
    protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = Application.Context; }

    ViewStates _visibility;
    bool _enabled = true;

    public Context Context { get; }
    public virtual int Id { get; set; } = NoId;
    public virtual ViewStates Visibility { get => _visibility; set => _visibility = value; }
    public virtual bool Enabled { get => _enabled; set => _enabled = value; }
    public virtual Java.Lang.Object Tag { get; set; }
    public virtual float Alpha { get; set; } = 1f;
    public virtual string ContentDescription { get; set; }
    public virtual bool Selected { get; set; }
    public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
    public virtual Drawable Background { get; set; }
    public StatusBarVisibility SystemUiVisibility { get; set; }
    public IViewParent Parent { get; internal set; }
    public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
    // Visible, and so are all its ancestors.
    public bool IsShown { get { for (View v = this; v != null; v = v.Parent as View) if (v.Visibility != ViewStates.Visible) return false; return true; } }

    /// <summary>
    /// Nothing assigns these bounds, so they, Width, Height and GetHitRect all stay 0. Android sets
    /// them on every layout pass.
    /// </summary>
    public int Left { get; private set; }
    public int Top { get; private set; }
    public int Right { get; private set; }
    public int Bottom { get; private set; }
    public int Width => Right - Left;
    public int Height => Bottom - Top;
    public int PaddingLeft { get; private set; }
    public int PaddingTop { get; private set; }
    public int PaddingRight { get; private set; }
    public int PaddingBottom { get; private set; }
    public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }

    /// <summary>
    /// Counts up from 1 with no upper bound. Android wraps the counter back to 1 once it passes
    /// 0x00FFFFFF, so generated ids stay clear of resource ids.
    /// </summary>
    public static int GenerateViewId() => Interlocked.Increment(ref _lastGeneratedId);

    public void SetBackgroundResource(int resid) => Background = new ResourceDrawable(resid);
    public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
    public virtual void RequestLayout() { }
    public virtual void Invalidate() { }
    public virtual void RefreshDrawableState() { }
    public void GetHitRect(Rect outRect) => outRect.Set(Left, Top, Right, Bottom);
    // The screen, less the soft keyboard while it is open.
    public void GetWindowVisibleDisplayFrame(Rect outRect) { var m = Context.Resources.DisplayMetrics; outRect.Set(0, 0, m.WidthPixels, m.HeightPixels - Window.SoftInputHeight); }
    // One observer for a view tree, kept by its root.
    public ViewTreeObserver ViewTreeObserver { get { var root = RootView; return root._observer ??= new ViewTreeObserver(); } }
    ViewTreeObserver _observer;

    public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
    public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    public View FindViewWithTag(Java.Lang.Object tag) => tag == null ? null : Find(v => tag.Equals(v.Tag));
    internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;

    public event EventHandler Click;
    public event EventHandler<LongClickEventArgs> LongClick;
    public event EventHandler<TouchEventArgs> Touch;
    public event EventHandler<LayoutChangeEventArgs> LayoutChange;

    public void SetOnClickListener(IOnClickListener l) => _onClick = l;
    public void SetOnLongClickListener(IOnLongClickListener l) => _onLongClick = l;
    public void SetOnTouchListener(IOnTouchListener l) => _onTouch = l;
    public void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener l) => _onInsets = l;
    internal bool HasClickHandlers => _onClick != null || Click != null;

    // Calls the click listener and Click handlers (a row of a list view without its own: the list's item click). True if something handled it.
    public virtual bool PerformClick()
    {
        bool handled = false;
        if (_onClick != null) { _onClick.OnClick(this); handled = true; }
        if (Click != null) { Click(this, EventArgs.Empty); handled = true; }
        if (!handled && Parent is AdapterView list)
        {
            var pos = list.GetPositionForView(this);
            if (pos >= 0) return list.PerformItemClick(this, pos, list.GetItemIdAtPosition(pos));
        }
        return handled;
    }

    // Calls the long-click listener and LongClick handlers; true if one consumed it.
    public virtual bool PerformLongClick()
    {
        bool handled = _onLongClick?.OnLongClick(this) ?? false;
        if (LongClick != null)
        {
            var e = new LongClickEventArgs(true);
            LongClick(this, e);
            handled |= e.Handled;
        }
        return handled;
    }

    // Hands a touch to the touch listener and Touch handlers, then OnTouchEvent.
    public virtual bool DispatchTouchEvent(MotionEvent e)
    {
        if (_enabled && _onTouch != null && _onTouch.OnTouch(this, e)) return true;
        if (Touch != null)
        {
            var args = new TouchEventArgs(true, e);
            Touch(this, args);
            if (args.Handled) return true;
        }
        return OnTouchEvent(e);
    }

    public virtual bool OnTouchEvent(MotionEvent e) => false;

    public sealed class LongClickEventArgs : EventArgs
    {
        public LongClickEventArgs(bool handled) { Handled = handled; }
        public bool Handled { get; set; }
    }

    public sealed class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
        public bool Handled { get; set; }
        public MotionEvent Event { get; }
    }

    public sealed class LayoutChangeEventArgs : EventArgs
    {
        public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        { Left = left; Top = top; Right = right; Bottom = bottom; OldLeft = oldLeft; OldTop = oldTop; OldRight = oldRight; OldBottom = oldBottom; }
        public int Left { get; } public int Top { get; } public int Right { get; } public int Bottom { get; }
        public int OldLeft { get; } public int OldTop { get; } public int OldRight { get; } public int OldBottom { get; }
    }

    public interface IOnClickListener { void OnClick(View v); }
    public interface IOnLongClickListener { bool OnLongClick(View v); }
    public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
    public interface IOnApplyWindowInsetsListener { WindowInsets OnApplyWindowInsets(View v, WindowInsets insets); }
}

// A view holding children (AddView/RemoveView, FindViewById searches them).
public class ViewGroup : View, IViewParent
{
    readonly List<View> _children = new List<View>();

    public ViewGroup(Context context) : this(context, null, 0, 0) { }
    public ViewGroup(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0) { }
    public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
    public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        if (Attr.Bool(attrs, "animateLayoutChanges", false)) LayoutTransition = new LayoutTransition();
    }
    protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    public LayoutTransition LayoutTransition { get; set; }
    public int ChildCount { get { lock (_children) return _children.Count; } }
    public View GetChildAt(int index) { lock (_children) return index >= 0 && index < _children.Count ? _children[index] : null; }
    public int IndexOfChild(View child) { lock (_children) return _children.IndexOf(child); }
    View[] Children { get { lock (_children) return _children.ToArray(); } }

    public virtual void AddView(View child) => AddView(child, -1);
    public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
    public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
    public virtual void AddView(View child, int index, LayoutParams @params)
    {
        // Android throws Java.Lang.IllegalStateException with this message. This stub throws
        // InvalidOperationException, so catch clauses written for the Java type do not see it.
        if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
        child.LayoutParameters = @params;
        lock (_children)
        {
            // An index past the end appends the child here. Android appends for a negative index
            // but throws IndexOutOfBoundsException for an index greater than ChildCount.
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            child.Parent = this;
        }
        OnViewAdded(child);
    }

    public virtual void RemoveView(View view)
    {
        bool removed;
        lock (_children) removed = _children.Remove(view);
        if (removed) { view.Parent = null; OnViewRemoved(view); }
    }

    public virtual void RemoveViewAt(int index) { var v = GetChildAt(index); if (v != null) RemoveView(v); }
    public virtual void RemoveAllViews() { foreach (var v in Children) RemoveView(v); }
    public virtual void OnViewAdded(View child) { }
    public virtual void OnViewRemoved(View child) { }

    protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
    // Layout params from the layout_* attributes of a child element.
    public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => Attr.Fill(new MarginLayoutParams(0, 0), attrs);

    internal override View FindViewTraversal(int id)
    {
        if (Id == id) return this;
        foreach (var c in Children) { var v = c.FindViewTraversal(id); if (v != null) return v; }
        return null;
    }

    internal override View Find(Func<View, bool> match)
    {
        if (match(this)) return this;
        foreach (var c in Children) { var v = c.Find(match); if (v != null) return v; }
        return null;
    }

    public class LayoutParams : Java.Lang.Object
    {
        public const int FillParent = -1;
        public const int MatchParent = -1;
        public const int WrapContent = -2;
        public LayoutParams(int width, int height) { Width = width; Height = height; }
        public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class MarginLayoutParams : LayoutParams
    {
        public MarginLayoutParams(int width, int height) : base(width, height) { }
        public MarginLayoutParams(LayoutParams source) : base(source)
        {
            if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
        }
        public int LeftMargin { get; set; }
        public int TopMargin { get; set; }
        public int RightMargin { get; set; }
        public int BottomMargin { get; set; }
        public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
    }
}

public class WindowManagerLayoutParams : ViewGroup.LayoutParams
{
    public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
}

// A window: a decor view (FrameLayout) holding the content frame (android:id/content).
public class Window : Java.Lang.Object
{
    internal Window(Context context)
    {
        Context = context;
        var decor = new FrameLayout(context);
        ContentParent = new FrameLayout(context) { Id = Android.Resource.Id.Content };
        decor.AddView(ContentParent, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        DecorView = decor;
    }
    internal readonly FrameLayout ContentParent;
    public Context Context { get; }
    public View DecorView { get; }
    public WindowFeatures Features { get; private set; }
    public Color NavigationBarColor { get; private set; }
    public Drawable BackgroundDrawable { get; private set; }
    public View FindViewById(int id) => DecorView.FindViewById(id);
    public T FindViewById<T>(int id) where T : View => (T)DecorView.FindViewById(id);
    /// <summary>
    /// Each call replaces Features with the one requested feature and always returns true. Android
    /// adds each request to the features already requested.
    /// </summary>
    public bool RequestFeature(WindowFeatures featureId) { Features = featureId; return true; }
    /// <summary>
    /// Ignored here; Android applies the width and height to the window's layout attributes.
    /// </summary>
    public void SetLayout(int width, int height) { }
    public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
    public void SetNavigationBarColor(Color color) => NavigationBarColor = color;
    // The soft keyboard's height in pixels, 0 while it is closed; the host opens and closes it.
    public static int SoftInputHeight { get; set; }
}

// Tells a view tree's listeners that its layout changed; the host dispatches it.
public sealed class ViewTreeObserver : Java.Lang.Object
{
    internal ViewTreeObserver() { }
    public event EventHandler GlobalLayout;
    public void DispatchOnGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
}

public interface IWindowManager
{
    Display DefaultDisplay { get; }
}

internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
{
    internal static readonly WindowManagerImpl Instance = new WindowManagerImpl();
    public Display DefaultDisplay { get; } = new Display();
}

public sealed class Display : Java.Lang.Object
{
    internal Display() { }
    public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(Android.Content.Res.Resources.App.DisplayMetrics);
}
