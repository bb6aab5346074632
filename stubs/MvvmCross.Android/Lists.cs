// MvvmCross replacement, Android side (MvvmCross is not served here): the bindable expandable
// list view and its adapter (groups are the items of ItemsSource, a group's children are what it
// enumerates), and the recycler view names the app's setup refers to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public class MvxExpandableListAdapter : BaseExpandableListAdapter
    {
        IEnumerable _itemsSource;
        readonly Dictionary<string, IMvxAndroidBindingContext> _rowContexts = new Dictionary<string, IMvxAndroidBindingContext>();

        public MvxExpandableListAdapter(Context context) : this(context, null) { }

        public MvxExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext;
        }

        public Context Context { get; }
        public IMvxAndroidBindingContext BindingContext { get; }
        public int GroupTemplateId { get; set; }
        public int ItemTemplateId { get; set; }
        public bool ReloadOnAllItemsSourceSets { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (ReferenceEquals(_itemsSource, value) && !ReloadOnAllItemsSourceSets)
                    return;
                if (_itemsSource is INotifyCollectionChanged oldObservable)
                    oldObservable.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged observable)
                    observable.CollectionChanged += OnCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        IList<object> Groups => _itemsSource?.Cast<object>().ToList() ?? new List<object>();

        public object GetRawGroup(int groupPosition) => Groups.ElementAtOrDefault(groupPosition);

        public object GetRawItem(int groupPosition, int childPosition) => (GetRawGroup(groupPosition) as IEnumerable)?.Cast<object>().ElementAtOrDefault(childPosition);

        public override int GroupCount => Groups.Count;

        public override int GetChildrenCount(int groupPosition) => (GetRawGroup(groupPosition) as IEnumerable)?.Cast<object>().Count() ?? 0;

        public override Java.Lang.Object GetGroup(int groupPosition) => null;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => null;

        public override long GetGroupId(int groupPosition) => groupPosition;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool HasStableIds => false;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => true;

        /// <summary>A row inflated from its template and bound to its item; the row's earlier bindings end.</summary>
        protected virtual View GetBindableView(string row, object dataContext, int templateId, ViewGroup parent)
        {
            if (_rowContexts.TryGetValue(row, out var old))
                old.ClearAllBindings();
            var context = _rowContexts[row] = new MvxAndroidBindingContext(Context, dataContext);
            return context.BindingInflate(templateId, parent, false);
        }

        /// <summary>
        /// The convertView that Android offers for reuse is ignored here, so each call inflates and
        /// binds a new row. MvvmCross's adapter reuses the recycled row and only changes its data
        /// context.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
            => GetBindableView(groupPosition.ToString(), GetRawGroup(groupPosition), GroupTemplateId, parent);

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
            => GetBindableView(groupPosition + "/" + childPosition, GetRawItem(groupPosition, childPosition), ItemTemplateId, parent);
    }

    /// <summary>An expandable list whose rows come from ItemsSource through its adapter.</summary>
    public class MvxExpandableListView : ExpandableListView
    {
        public MvxExpandableListView(Context context, IAttributeSet attrs) : this(context, attrs, null) { }

        public MvxExpandableListView(Context context, IAttributeSet attrs, MvxExpandableListAdapter adapter) : base(context, attrs)
        {
            GroupTemplateId = MvxAttributeHelpers.ReadTemplateId(attrs, "MvxGroupItemTemplate");
            ItemTemplateId = MvxAttributeHelpers.ReadTemplateId(attrs, "MvxItemTemplate");
            SetAdapter(adapter ?? new MvxExpandableListAdapter(context) { GroupTemplateId = GroupTemplateId, ItemTemplateId = ItemTemplateId });
            ChildClick += (sender, e) => Run(ItemClick, ExpandableListAdapter.GetRawItem(e.GroupPosition, e.ChildPosition));
        }

        public int GroupTemplateId { get; set; }
        public int ItemTemplateId { get; set; }

        public ICommand ItemClick { get; set; }
        public ICommand GroupClick { get; set; }

        public new MvxExpandableListAdapter ExpandableListAdapter => base.ExpandableListAdapter as MvxExpandableListAdapter;

        public IEnumerable ItemsSource
        {
            get => ExpandableListAdapter.ItemsSource;
            set => ExpandableListAdapter.ItemsSource = value;
        }

        public void SetAdapter(MvxExpandableListAdapter adapter)
        {
            adapter.ItemsSource = ExpandableListAdapter?.ItemsSource;
            base.SetAdapter(adapter);
        }

        /// <summary>A group with children opens or closes; one without runs GroupClick.</summary>
        protected override bool OnGroupClicked(int groupPosition)
        {
            if (ExpandableListAdapter.GetChildrenCount(groupPosition) == 0)
                Run(GroupClick, ExpandableListAdapter.GetRawGroup(groupPosition));
            return base.OnGroupClicked(groupPosition);
        }

        static void Run(ICommand command, object item)
        {
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }
    }

    public static class MvxAttributeHelpers
    {
        /// <summary>"@layout/name" of an attribute, as the app's Resource.Layout id.</summary>
        public static int ReadTemplateId(IAttributeSet attrs, string name)
        {
            // Only a raw value starting with "@layout/" gives an id here. It is found by name on
            // the app's Resource.Layout class through reflection, and anything else gives 0.
            // MvvmCross reads these attributes as resource ids through Android's styled
            // attributes.
            var value = attrs?.GetAttributeValue(MvxAndroidBindingContext.ResAuto, name);
            if (string.IsNullOrEmpty(value) || !value.StartsWith("@layout/"))
                return 0;
            var layout = global::Android.App.Application.ResourceType?.GetNestedType("Layout")?.GetField(value.Substring(8));
            return layout == null ? 0 : (int)layout.GetValue(null);
        }
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    /// <summary>
    /// Only the base recycler view is here. MvvmCross's MvxRecyclerView also has ItemsSource,
    /// ItemTemplateId and ItemClick, with its own binding adapter.
    /// </summary>
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    /// <summary>
    /// Empty here. In MvvmCross it is a template selector that gives every item the one
    /// ItemTemplateId it was made with.
    /// </summary>
    public class MvxDefaultTemplateSelector
    {
    }
}
