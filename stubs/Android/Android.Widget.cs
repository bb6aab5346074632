// Android stand-in (plain replacement for Mono.Android, which can't be had here): Android.Widget (text, buttons, images, layouts, list views and adapters). Setting a property raises the event Android raises; PerformClick and friends raise the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget;

public class TextView : View
{
    string _text = "";
    public TextView(Context c) : this(c, null, 0, 0) { }
    public TextView(Context c, IAttributeSet a) : this(c, a, 0, 0) { }
    public TextView(Context c, IAttributeSet a, int s) : this(c, a, s, 0) { }
    public TextView(Context c, IAttributeSet a, int s, int r) : base(c, a, s, r)
    {
        _text = Attr.Get(a, "text") ?? "";
        Hint = Attr.Get(a, "hint");
    }
    protected TextView(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    // Never null. Setting it raises TextChanged then AfterTextChanged.
    public string Text
    {
        get => _text;
        set
        {
            var old = _text;
            _text = value ?? "";
            TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, old.Length, _text.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new Editable(_text)));
        }
    }
    public string Hint { get; set; }
    public float TextSize { get; set; } = 14f;
    public Color TextColor { get; private set; } = Color.Black;
    public int CurrentTextColor => TextColor.ToArgb();
    /// <summary>
    /// The unit is ignored here and the size is stored as given; Android converts the size from
    /// that unit to pixels, so TextSize there reads back in pixels.
    /// </summary>
    public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
    public void SetTextColor(Color color) => TextColor = color;

    public event EventHandler<TextChangedEventArgs> TextChanged;
    public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
    public event EventHandler<EditorActionEventArgs> EditorAction;

    // The IME action key (Done, Next ...): raises EditorAction.
    public virtual void OnEditorAction(ImeAction actionCode) => EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode));

    public sealed class EditorActionEventArgs : EventArgs
    {
        public EditorActionEventArgs(bool handled, ImeAction actionId) { Handled = handled; ActionId = actionId; }
        public bool Handled { get; set; }
        public ImeAction ActionId { get; }
    }
}

public class EditText : TextView
{
    public EditText(Context c) : base(c) { }
    public EditText(Context c, IAttributeSet a) : base(c, a) { }
    public EditText(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected EditText(IntPtr h, JniHandleOwnership t) : base(h, t) { }
}

public class Button : TextView
{
    public Button(Context c) : base(c) { }
    public Button(Context c, IAttributeSet a) : base(c, a) { }
    public Button(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected Button(IntPtr h, JniHandleOwnership t) : base(h, t) { }
}

public class CompoundButton : Button
{
    bool _checked;
    public CompoundButton(Context c) : this(c, null, 0) { }
    public CompoundButton(Context c, IAttributeSet a) : this(c, a, 0) { }
    public CompoundButton(Context c, IAttributeSet a, int s) : base(c, a, s) { _checked = Attr.Bool(a, "checked", false); }
    protected CompoundButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    // Setting a new value raises CheckedChange (and, checked inside a RadioGroup, unchecks the others).
    public virtual bool Checked
    {
        get => _checked;
        set
        {
            if (_checked == value) return;
            _checked = value;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            if (value && Parent is RadioGroup group) group.ChildChecked(this);
        }
    }
    public Drawable ButtonDrawable { get; set; } = new ResourceDrawable(0);
    public event EventHandler<CheckedChangeEventArgs> CheckedChange;
    public virtual void Toggle() => Checked = !Checked;

    // Toggles, then calls the click handlers (as Android does).
    public override bool PerformClick() { Toggle(); base.PerformClick(); return true; }

    public sealed class CheckedChangeEventArgs : EventArgs
    {
        public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
        public bool IsChecked { get; }
    }
}

public class Switch : CompoundButton
{
    public Switch(Context c) : base(c) { }
    public Switch(Context c, IAttributeSet a) : base(c, a) { }
}

public class RadioButton : CompoundButton
{
    public RadioButton(Context c) : base(c) { }
    public RadioButton(Context c, IAttributeSet a) : base(c, a) { }
    public RadioButton(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected RadioButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    // A radio button can only be checked by a click.
    public override void Toggle() { if (!Checked) Checked = true; }
}


public class ImageView : View
{
    public ImageView(Context c) : this(c, null, 0, 0) { }
    public ImageView(Context c, IAttributeSet a) : this(c, a, 0, 0) { }
    public ImageView(Context c, IAttributeSet a, int s) : this(c, a, s, 0) { }
    public ImageView(Context c, IAttributeSet a, int s, int r) : base(c, a, s, r)
    {
        var src = Attr.ResId(a, "src") is var i && i != 0 ? i : Attr.ResId(a, "srcCompat");
        if (src != 0) SetImageResource(src);
    }
    protected ImageView(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    // The drawable resource shown (0 if none or not from a resource).
    public int ImageResource { get; private set; }
    public Drawable Drawable { get; private set; }
    public void SetImageResource(int resId) { ImageResource = resId; Drawable = new ResourceDrawable(resId); }
    public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; ImageResource = (drawable as ResourceDrawable)?.ResourceId ?? 0; }
}

public class ImageButton : ImageView
{
    public ImageButton(Context c) : base(c) { }
    public ImageButton(Context c, IAttributeSet a) : base(c, a) { }
    public ImageButton(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected ImageButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }
}

public class ProgressBar : View
{
    int _progress;
    public ProgressBar(Context c) : this(c, null, 0, 0) { }
    public ProgressBar(Context c, IAttributeSet a) : this(c, a, 0, 0) { }
    public ProgressBar(Context c, IAttributeSet a, int s) : this(c, a, s, 0) { }
    public ProgressBar(Context c, IAttributeSet a, int s, int r) : base(c, a, s, r)
    {
        Max = Attr.Int(a, "max", 100);
        _progress = Attr.Int(a, "progress", 0);
        Indeterminate = Attr.Bool(a, "indeterminate", false);
    }
    protected ProgressBar(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    /// <summary>
    /// Lowering Max here leaves a larger Progress untouched; Android's ProgressBar pulls the
    /// current progress down to the new maximum.
    /// </summary>
    public int Max { get; set; } = 100;
    public bool Indeterminate { get; set; }
    /// <summary>
    /// The value is stored even while Indeterminate is true; Android's ProgressBar ignores progress
    /// changes in indeterminate mode.
    /// </summary>
    public virtual int Progress { get => _progress; set => _progress = Math.Max(0, Math.Min(Max, value)); }
}

public class SeekBar : ProgressBar
{
    public SeekBar(Context c) : base(c) { }
    public SeekBar(Context c, IAttributeSet a) : base(c, a) { }
    public SeekBar(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected SeekBar(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    public override int Progress
    {
        get => base.Progress;
        set { var old = base.Progress; base.Progress = value; if (old != base.Progress) ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, base.Progress, false)); }
    }
    public sealed class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
        public SeekBar SeekBar { get; }
        public int Progress { get; }
        public bool FromUser { get; }
    }
}

public class RatingBar : ProgressBar
{
    float _rating;
    public RatingBar(Context c) : base(c) { }
    public RatingBar(Context c, IAttributeSet a) : base(c, a) { }
    public RatingBar(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected RatingBar(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    public int NumStars { get; set; } = 5;
    public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;
    public float Rating
    {
        get => _rating;
        // The value is stored as given, with no step or limit, and kept apart from Progress;
        // Android keeps the rating as the bar's progress, so there it is rounded to the step size,
        // held within 0 and NumStars, and moves together with Progress.
        set { if (_rating == value) return; _rating = value; RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, value, false)); }
    }
    public sealed class RatingBarChangeEventArgs : EventArgs
    {
        public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser) { RatingBar = ratingBar; Rating = rating; FromUser = fromUser; }
        public RatingBar RatingBar { get; }
        public float Rating { get; }
        public bool FromUser { get; }
    }
}

public class LinearLayout : ViewGroup
{
    public LinearLayout(Context c) : base(c) { }
    public LinearLayout(Context c, IAttributeSet a) : base(c, a) { }
    public LinearLayout(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected LinearLayout(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    /// <summary>
    /// This stub always gives wrap-content both ways; Android's LinearLayout gives match-parent
    /// width and wrap-content height when vertical, and wrap-content both ways only when
    /// horizontal.
    /// </summary>
    protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
    public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
    {
        var lp = Attr.Fill(new LayoutParams(0, 0), attrs);
        lp.Weight = Attr.Float(attrs, "layout_weight", 0);
        lp.Gravity = Attr.Gravity(Attr.Get(attrs, "layout_gravity"));
        return lp;
    }

    public new class LayoutParams : MarginLayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height) { }
        public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
        public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        public float Weight { get; set; }
        public int Gravity { get; set; } = -1;
    }
}

public class FrameLayout : ViewGroup
{
    public FrameLayout(Context c) : base(c) { }
    public FrameLayout(Context c, IAttributeSet a) : base(c, a) { }
    public FrameLayout(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected FrameLayout(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
    public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
    {
        var lp = Attr.Fill(new LayoutParams(0, 0), attrs);
        lp.Gravity = Attr.Gravity(Attr.Get(attrs, "layout_gravity"));
        return lp;
    }

    public new class LayoutParams : MarginLayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height) { }
        public LayoutParams(int width, int height, int gravity) : base(width, height) { Gravity = gravity; }
        public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        public int Gravity { get; set; } = -1;
    }
}



public class RadioGroup : LinearLayout
{
    int _checkedId = View.NoId;
    bool _updating;
    public RadioGroup(Context c) : base(c) { }
    public RadioGroup(Context c, IAttributeSet a) : base(c, a) { }
    protected RadioGroup(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    public int CheckedRadioButtonId => _checkedId;
    public event EventHandler<CheckedChangeEventArgs> CheckedChange;

    public void Check(int id)
    {
        // Here NoId, or an id that names no compound button, clears every check; Android's
        // RadioGroup still records such an id as the checked one and reports it to the change
        // listener.
        if (id != View.NoId && FindViewById(id) is CompoundButton b) b.Checked = true;
        else ClearCheck();
    }

    public void ClearCheck()
    {
        _updating = true;
        for (int i = 0; i < ChildCount; i++) if (GetChildAt(i) is CompoundButton b) b.Checked = false;
        _updating = false;
        SetCheckedId(View.NoId);
    }

    internal void ChildChecked(CompoundButton checkedButton)
    {
        if (_updating) return;
        _updating = true;
        for (int i = 0; i < ChildCount; i++) if (GetChildAt(i) is CompoundButton b && b != checkedButton) b.Checked = false;
        _updating = false;
        // A button without an id records NoId here; Android's RadioGroup gives each child that has
        // no id a generated one when it is added, so the checked id there always names the button.
        SetCheckedId(checkedButton.Id);
    }

    void SetCheckedId(int id)
    {
        if (id == _checkedId) return;
        _checkedId = id;
        CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
    }

    public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
    {
        base.AddView(child, index, @params);
        if (child is RadioButton rb && rb.Checked) ChildChecked(rb);
    }

    public sealed class CheckedChangeEventArgs : EventArgs
    {
        public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
        public int CheckedId { get; }
    }
}

public interface IListAdapter
{
    int Count { get; }
    bool HasStableIds { get; }
    Java.Lang.Object GetItem(int position);
    long GetItemId(int position);
    View GetView(int position, View convertView, ViewGroup parent);
    void RegisterDataSetObserver(DataSetObserver observer);
    void UnregisterDataSetObserver(DataSetObserver observer);
}

public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
{
    readonly List<DataSetObserver> _observers = new List<DataSetObserver>();
    protected BaseAdapter() { }
    protected BaseAdapter(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    public abstract int Count { get; }
    public virtual bool HasStableIds => false;
    public abstract Java.Lang.Object GetItem(int position);
    public abstract long GetItemId(int position);
    public abstract View GetView(int position, View convertView, ViewGroup parent);
    /// <summary>
    /// This stub accepts null and the same observer twice; Android's DataSetObservable throws on a
    /// null observer or one already registered, and when unregistering one that is not registered.
    /// </summary>
    public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Add(observer); }
    public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Remove(observer); }
    DataSetObserver[] Observers { get { lock (_observers) return _observers.ToArray(); } }
    /// <summary>
    /// This stub calls observers in registration order; Android notifies them from the last
    /// registered to the first.
    /// </summary>
    public virtual void NotifyDataSetChanged() { foreach (var o in Observers) o.OnChanged(); }
    public virtual void NotifyDataSetInvalidated() { foreach (var o in Observers) o.OnInvalidated(); }
}

public abstract class BaseAdapter<T> : BaseAdapter
{
    protected BaseAdapter() { }
    protected BaseAdapter(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    public abstract T this[int position] { get; }
    public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
}

public interface IExpandableListAdapter
{
    int GroupCount { get; }
    bool HasStableIds { get; }
    int GetChildrenCount(int groupPosition);
    Java.Lang.Object GetGroup(int groupPosition);
    Java.Lang.Object GetChild(int groupPosition, int childPosition);
    long GetGroupId(int groupPosition);
    long GetChildId(int groupPosition, int childPosition);
    View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
    View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    bool IsChildSelectable(int groupPosition, int childPosition);
    void OnGroupExpanded(int groupPosition);
    void OnGroupCollapsed(int groupPosition);
    void RegisterDataSetObserver(DataSetObserver observer);
    void UnregisterDataSetObserver(DataSetObserver observer);
}

public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
{
    readonly List<DataSetObserver> _observers = new List<DataSetObserver>();
    protected BaseExpandableListAdapter() { }
    protected BaseExpandableListAdapter(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    public abstract int GroupCount { get; }
    public abstract bool HasStableIds { get; }
    public abstract int GetChildrenCount(int groupPosition);
    public abstract Java.Lang.Object GetGroup(int groupPosition);
    public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
    public abstract long GetGroupId(int groupPosition);
    public abstract long GetChildId(int groupPosition, int childPosition);
    public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
    public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    public virtual void OnGroupExpanded(int groupPosition) { }
    public virtual void OnGroupCollapsed(int groupPosition) { }
    public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Add(observer); }
    public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Remove(observer); }
    DataSetObserver[] Observers { get { lock (_observers) return _observers.ToArray(); } }
    public virtual void NotifyDataSetChanged() { foreach (var o in Observers) o.OnChanged(); }
    public virtual void NotifyDataSetInvalidated() { foreach (var o in Observers) o.OnInvalidated(); }
}

// A view showing one child view per adapter item.
public abstract class AdapterView : ViewGroup
{
    protected AdapterView(Context c, IAttributeSet a, int s, int r) : base(c, a, s, r) { }
    protected AdapterView(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    public event EventHandler<ItemClickEventArgs> ItemClick;
    public virtual long GetItemIdAtPosition(int position) => position;

    // The position of the row holding the view, or -1.
    public int GetPositionForView(View view)
    {
        for (View v = view; v != null; v = v.Parent as View)
            if (v.Parent == this) return IndexOfChild(v);
        return -1;
    }

    // What a tap on a row does: raises ItemClick. True if handled.
    public virtual bool PerformItemClick(View view, int position, long id)
    {
        if (ItemClick == null) return false;
        ItemClick(this, new ItemClickEventArgs(this, view, position, id));
        return true;
    }

    internal void AddRow(View row)
    {
        if (row.Parent is ViewGroup old) old.RemoveView(row);
        base.AddView(row, -1, row.LayoutParameters ?? GenerateDefaultLayoutParams());
    }

    public sealed class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
        public AdapterView Parent { get; }
        public View View { get; }
        public int Position { get; }
        public long Id { get; }
    }
}

public abstract class AbsListView : AdapterView
{
    readonly HashSet<int> _checked = new HashSet<int>();
    protected AbsListView(Context c, IAttributeSet a, int s, int r) : base(c, a, s, r) { }
    protected AbsListView(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    /// <summary>
    /// This stub keeps the mark whatever the choice mode; Android ignores the call in choice mode
    /// none, and in single-choice mode it unchecks the previously checked item.
    /// </summary>
    public void SetItemChecked(int position, bool value) { if (value) _checked.Add(position); else _checked.Remove(position); }
    public bool IsItemChecked(int position) => _checked.Contains(position);
}

// Makes one row view per adapter item (rebuilt when the adapter's data changes).
public class ListView : AbsListView
{
    IListAdapter _adapter;
    Observer _observer;
    public ListView(Context c) : this(c, null, 0, 0) { }
    public ListView(Context c, IAttributeSet a) : this(c, a, 0, 0) { }
    public ListView(Context c, IAttributeSet a, int s) : this(c, a, s, 0) { }
    public ListView(Context c, IAttributeSet a, int s, int r) : base(c, a, s, r) { }
    protected ListView(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    public virtual IListAdapter Adapter
    {
        get => _adapter;
        set
        {
            _adapter?.UnregisterDataSetObserver(_observer);
            _adapter = value;
            _adapter?.RegisterDataSetObserver(_observer ??= new Observer(this));
            Rebuild();
        }
    }

    /// <summary>
    /// With no adapter this stub returns -1; Android's AdapterView returns INVALID_ROW_ID, which is
    /// long.MinValue, when there is no adapter or the position is negative.
    /// </summary>
    public override long GetItemIdAtPosition(int position) => _adapter?.GetItemId(position) ?? -1;

    internal virtual void Rebuild()
    {
        RemoveAllViews();
        if (_adapter == null) return;
        // This stub builds a row for every item, each with a null convertView; Android's ListView
        // builds rows only for the visible part and passes recycled rows back as convertView.
        for (int i = 0; i < _adapter.Count; i++) AddRow(_adapter.GetView(i, null, this));
    }

    internal sealed class Observer : DataSetObserver
    {
        readonly ListView _list;
        public Observer(ListView list) { _list = list; }
        public override void OnChanged() => _list.Rebuild();
        public override void OnInvalidated() => _list.Rebuild();
    }
}

// Group rows, and the child rows of expanded groups. A tap on a group row expands/collapses it.
public class ExpandableListView : ListView
{
    public const long PackedPositionValueNull = 0x00000000FFFFFFFFL;
    public const int PackedPositionTypeGroup = 0, PackedPositionTypeChild = 1, PackedPositionTypeNull = 2;

    IExpandableListAdapter _adapter;
    ListView.Observer _observer;
    readonly HashSet<int> _expanded = new HashSet<int>();
    readonly List<long> _flat = new List<long>();
    IOnGroupClickListener _groupClickListener;

    public ExpandableListView(Context c) : base(c) { }
    public ExpandableListView(Context c, IAttributeSet a) : base(c, a) { }
    public ExpandableListView(Context c, IAttributeSet a, int s) : base(c, a, s) { }
    protected ExpandableListView(IntPtr h, JniHandleOwnership t) : base(h, t) { }

    public IExpandableListAdapter ExpandableListAdapter => _adapter;

    public virtual void SetAdapter(IExpandableListAdapter adapter)
    {
        _adapter?.UnregisterDataSetObserver(_observer);
        _adapter = adapter;
        _adapter?.RegisterDataSetObserver(_observer ??= new ListView.Observer(this));
        _expanded.Clear();
        Rebuild();
    }

    // The flat rows as a list adapter (Count = rows showing).
    public override IListAdapter Adapter
    {
        get => new FlatRows(this);
        set => throw new InvalidOperationException("For ExpandableListView, use SetAdapter(IExpandableListAdapter) instead of Adapter");
    }

    sealed class FlatRows : BaseAdapter
    {
        readonly ExpandableListView _v;
        public FlatRows(ExpandableListView v) { _v = v; }
        public override int Count => _v._flat.Count;
        /// <summary>
        /// This stub always returns null; Android's wrapping adapter returns the group or child
        /// object at that flat position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => null;
        public override long GetItemId(int position) => _v.GetItemIdAtPosition(position);
        public override View GetView(int position, View convertView, ViewGroup parent) => _v.GetChildAt(position);
    }

    internal override void Rebuild()
    {
        RemoveAllViews();
        _flat.Clear();
        if (_adapter == null) return;
        for (int g = 0; g < _adapter.GroupCount; g++)
        {
            bool open = _expanded.Contains(g);
            AddRow(_adapter.GetGroupView(g, open, null, this));
            _flat.Add(GetPackedPositionForGroup(g));
            if (!open) continue;
            int n = _adapter.GetChildrenCount(g);
            for (int c = 0; c < n; c++)
            {
                AddRow(_adapter.GetChildView(g, c, c == n - 1, null, this));
                _flat.Add(GetPackedPositionForChild(g, c));
            }
        }
    }

    public override long GetItemIdAtPosition(int position)
    {
        if (_adapter == null || position < 0 || position >= _flat.Count) return -1;
        var p = _flat[position];
        return GetPackedPositionType(p) == PackedPositionTypeGroup ? _adapter.GetGroupId(GetPackedPositionGroup(p)) : _adapter.GetChildId(GetPackedPositionGroup(p), GetPackedPositionChild(p));
    }

    public bool IsGroupExpanded(int groupPosition) => _expanded.Contains(groupPosition);

    public bool ExpandGroup(int groupPosition)
    {
        if (!_expanded.Add(groupPosition)) return false;
        _adapter?.OnGroupExpanded(groupPosition);
        Rebuild();
        GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
        return true;
    }

    public bool CollapseGroup(int groupPosition)
    {
        if (!_expanded.Remove(groupPosition)) return false;
        _adapter?.OnGroupCollapsed(groupPosition);
        Rebuild();
        GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
        return true;
    }

    public void SetOnGroupClickListener(IOnGroupClickListener onGroupClickListener) => _groupClickListener = onGroupClickListener;

    public event EventHandler<GroupExpandEventArgs> GroupExpand;
    public event EventHandler<GroupCollapseEventArgs> GroupCollapse;
    public event EventHandler<GroupClickEventArgs> GroupClick;
    public event EventHandler<ChildClickEventArgs> ChildClick;

    // A tap on a row: a group goes to the group-click listener, else expands/collapses; a child raises ChildClick.
    public override bool PerformItemClick(View view, int position, long id)
    {
        if (position < 0 || position >= _flat.Count) return false;
        var p = _flat[position];
        int g = GetPackedPositionGroup(p);
        if (GetPackedPositionType(p) == PackedPositionTypeGroup)
        {
            (_clickedView, _clickedId) = (view, id);
            return OnGroupClicked(g);
        }
        if (ChildClick == null) return false;
        var ce = new ChildClickEventArgs(true, this, view, g, GetPackedPositionChild(p), id);
        ChildClick(this, ce);
        return ce.Handled;
    }

    View _clickedView;
    long _clickedId;

    // A tap on a group row: the group-click listener and GroupClick handlers, else expand/collapse. Returns true.
    protected virtual bool OnGroupClicked(int groupPosition)
    {
        var (view, id) = (_clickedView, _clickedId);
        bool handled = _groupClickListener?.OnGroupClick(this, view, groupPosition, id) ?? false;
        if (GroupClick != null) { var e = new GroupClickEventArgs(true, this, view, groupPosition, id); GroupClick(this, e); handled |= e.Handled; }
        if (!handled) { if (IsGroupExpanded(groupPosition)) CollapseGroup(groupPosition); else ExpandGroup(groupPosition); }
        return true;
    }

    public int GetFlatListPosition(long packedPosition) => _flat.IndexOf(packedPosition);
    public long GetExpandableListPosition(int flatListPosition) => flatListPosition >= 0 && flatListPosition < _flat.Count ? _flat[flatListPosition] : PackedPositionValueNull;

    public static long GetPackedPositionForChild(int groupPosition, int childPosition) =>
        long.MinValue | (((long)groupPosition & 0x7FFFFFFF) << 32) | ((long)childPosition & 0xFFFFFFFFL);
    public static long GetPackedPositionForGroup(int groupPosition) => ((long)groupPosition & 0x7FFFFFFF) << 32;
    public static int GetPackedPositionType(long packedPosition) =>
        packedPosition == PackedPositionValueNull ? PackedPositionTypeNull : (packedPosition & long.MinValue) != 0 ? PackedPositionTypeChild : PackedPositionTypeGroup;
    public static int GetPackedPositionGroup(long packedPosition) =>
        packedPosition == PackedPositionValueNull ? -1 : (int)((packedPosition & 0x7FFFFFFF00000000L) >> 32);
    public static int GetPackedPositionChild(long packedPosition) =>
        GetPackedPositionType(packedPosition) != PackedPositionTypeChild ? -1 : (int)(packedPosition & 0xFFFFFFFFL);

    public interface IOnGroupClickListener
    {
        bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id);
    }

    public sealed class GroupExpandEventArgs : EventArgs
    {
        public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
        public int GroupPosition { get; }
    }

    public sealed class GroupCollapseEventArgs : EventArgs
    {
        public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; }
        public int GroupPosition { get; }
    }

    public sealed class GroupClickEventArgs : EventArgs
    {
        public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
        { Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id; }
        public bool Handled { get; set; }
        public ExpandableListView Parent { get; }
        public View ClickedView { get; }
        public int GroupPosition { get; }
        public long Id { get; }
    }

    public sealed class ChildClickEventArgs : EventArgs
    {
        public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
        { Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id; }
        public bool Handled { get; set; }
        public ExpandableListView Parent { get; }
        public View ClickedView { get; }
        public int GroupPosition { get; }
        public int ChildPosition { get; }
        public long Id { get; }
    }
}
