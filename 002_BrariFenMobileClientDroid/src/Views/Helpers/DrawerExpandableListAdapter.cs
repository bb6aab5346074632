/*
 * Makes an ExpandableListView behave as a menu. When called on a group's expansion, it keeps at
 * most one group open. On a collapse it unchecks that group's row. CheckItem marks a child row by
 * its flat position.
 */
using Android.Content;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace BrariFen.Mobile.Client.Droid.Views.Helpers
{
    /// <summary>
    /// The drawers' menu list: one group open at a time, and the chosen item marked.
    /// </summary>
    public class DrawerExpandableListAdapter : MvxExpandableListAdapter
    {
        public DrawerExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        public void CheckItem(ExpandableListView listView, int groupPosition, int childPosition)
        {
            // Child positions count within their group, but SetItemChecked takes a flat row index.
            // With group 0 collapsed, group 1 child 2 flattens to 4: group 0, group 1, then
            // children 0, 1 and 2.
            int position = listView.GetFlatListPosition(ExpandableListView.GetPackedPositionForChild(groupPosition, childPosition));
            listView.SetItemChecked(position, true);
        }

        public void OnGroupExpand(ExpandableListView listView, int groupPosition)
        {
            // Collapses every other expanded group, so only groupPosition can stay open after the
            // call.
            for (int i = 0; i < GroupCount; i++)
                if (i != groupPosition && listView.IsGroupExpanded(i))
                    listView.CollapseGroup(i);
        }

        public void OnGroupCollapse(ExpandableListView listView, int groupPosition)
        {
            // Unchecks the collapsed group's own row by its flat position; checked children are
            // not touched here.
            listView.SetItemChecked(listView.GetFlatListPosition(ExpandableListView.GetPackedPositionForGroup(groupPosition)), false);
        }
    }
}
