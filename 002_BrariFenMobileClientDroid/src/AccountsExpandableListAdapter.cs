/*
 * MvvmCross expandable list adapter whose two constructors only set ReloadOnAllItemsSourceSets, so
 * every assignment of an items source reloads the list.
 */
using Android.Content;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

public class AccountsExpandableListAdapter : MvxExpandableListAdapter
{
    public AccountsExpandableListAdapter(Context context)
        : base(context)
    {
        this.ReloadOnAllItemsSourceSets = true;
    }

    public AccountsExpandableListAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        : base(context, bindingContext)
    {
        this.ReloadOnAllItemsSourceSets = true;
    }
}
