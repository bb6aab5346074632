// Android stand-in (plain replacement for the Google Material binding, which can't be had here): NavigationView (header and menu from the app's XML), TextInputLayout, FloatingActionButton, AppBarLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Navigation
{
    // Inflates app:headerLayout, then shows app:menu (Resources/menu/x.xml) as one TextView row per item (id = the item's id); a click on a row calls OnNavigationItemSelected. Children from the layout XML follow.
    public class NavigationView : FrameLayout
    {
        IOnNavigationItemSelectedListener _listener;
        readonly NavigationMenu _menu = new NavigationMenu();

        public NavigationView(Context c) : base(c) { }
        public NavigationView(Context c, IAttributeSet a) : this(c, a, 0) { }
        public NavigationView(Context c, IAttributeSet a, int s) : base(c, a, s)
        {
            var header = Attr.ResId(a, "headerLayout");
            if (header != 0) LayoutInflater.From(c).Inflate(header, this, true);
            var menu = Attr.ResId(a, "menu");
            if (menu != 0) InflateMenu(menu);
        }
        protected NavigationView(IntPtr h, JniHandleOwnership t) : base(h, t) { }

        public IMenu Menu => _menu;
        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => _listener = listener;

        public void InflateMenu(int resId)
        {
            var name = ResourceTable.NameOf("menu", resId) ?? throw new Resources.NotFoundException("Resource ID #0x" + resId.ToString("x") + " is not a menu");
            var path = ResourceTable.FindFile("menu", name) ?? throw new InflateException("menu file not found: Resources/menu/" + name + ".xml");
            var rows = new LinearLayout(Context);
            foreach (var item in LayoutInflater.Load(path).Root.Descendants("item"))
            {
                XNamespace a = Attr.AndroidNs;
                var id = (string)item.Attribute(a + "id");
                // An item that holds a submenu goes into Menu but gets no row, while the items of
                // its submenu, found by Descendants, get rows like top-level ones; Material's
                // NavigationView instead shows the submenu's title as a subheader above them.
                var mi = new NavigationMenuItem(id != null ? Attr.Id(id) : View.NoId, ResourceTable.Resolve((string)item.Attribute(a + "title")), (string)item.Attribute(a + "visible") != "false", (string)item.Attribute(a + "checked") == "true");
                _menu.Items.Add(mi);
                if (item.Element("menu") != null) continue;
                var row = new TextView(Context) { Id = mi.ItemId, Text = mi.Title, Visibility = mi.IsVisible ? ViewStates.Visible : ViewStates.Gone };
                // The listener's return value is ignored and no item ever becomes checked, whereas
                // in Material a listener that returns true marks the item as selected.
                row.Click += (s, e) => _listener?.OnNavigationItemSelected(mi);
                rows.AddView(row);
            }
            AddView(rows);
        }

        public interface IOnNavigationItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem menuItem);
        }

        sealed class NavigationMenu : Java.Lang.Object, IMenu
        {
            public readonly List<NavigationMenuItem> Items = new List<NavigationMenuItem>();
            public int Size() => Items.Count;
            public IMenuItem GetItem(int index) => Items[index];
            public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        }

        sealed class NavigationMenuItem : Java.Lang.Object, IMenuItem
        {
            public NavigationMenuItem(int id, string title, bool visible, bool isChecked) { ItemId = id; Title = title; IsVisible = visible; IsChecked = isChecked; }
            public int ItemId { get; }
            public string Title { get; }
            public bool IsVisible { get; }
            public bool IsChecked { get; }
            public override string ToString() => Title;
        }
    }
}

namespace Google.Android.Material.TextField
{
    /// <summary>
    /// Empty body: there is no floating hint, error text or counter, unlike Material's
    /// TextInputLayout, so its children are only laid out by LinearLayout.
    /// </summary>
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context c) : base(c) { }
        public TextInputLayout(Context c, IAttributeSet a) : base(c, a) { }
        public TextInputLayout(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected TextInputLayout(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context c) : base(c) { }
        public TextInputEditText(Context c, IAttributeSet a) : base(c, a) { }
        public TextInputEditText(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected TextInputEditText(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context c) : base(c) { }
        public FloatingActionButton(Context c, IAttributeSet a) : base(c, a) { }
        public FloatingActionButton(Context c, IAttributeSet a, int s) : base(c, a, s) { }
        protected FloatingActionButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }
}

namespace Google.Android.Material.AppBar
{
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context c) : base(c) { }
        public AppBarLayout(Context c, IAttributeSet a) : base(c, a) { }
        protected AppBarLayout(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }
}
