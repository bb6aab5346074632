// Android stand-in (plain replacement for Mono.Android, which can't be had here): the LayoutInflater building views from the app's Resources/layout/*.xml, and the attribute reading shared by the views.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Xml;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views;

public class InflateException : Java.Lang.Throwable
{
    public InflateException(string message) : base(message) { }
    public InflateException(string message, Exception inner) : base(message, inner) { }
}

// Builds view trees from {AppContext.BaseDirectory}/Resources/layout/{name}.xml, the name being the one of the Resource.Layout constant (see Application.ResourceType). Short element names are Android.Widget/Webkit/Views types; dotted names are matched, without regard to case, against the full names (and [Register] names) of the View types in the loaded assemblies (androidx.* and com.google.android.material.* map to AndroidX.* and Google.Android.Material.*). Views are made through their (Context, IAttributeSet) constructor.
public class LayoutInflater : Java.Lang.Object
{
    // Hook: called for every view the inflater creates, with its XML attributes (before its children are inflated).
    public static Action<View, IAttributeSet> ViewCreated;

    protected LayoutInflater(Context context) { Context = context; }
    /// <summary>
    /// Makes a new inflater on each call and falls back to the application context when given null.
    /// Android instead takes the inflater from the context's system services and throws on a null
    /// context.
    /// </summary>
    public static LayoutInflater From(Context context) => new LayoutInflater(context ?? Application.Context);
    public Context Context { get; }

    public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

    public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
    {
        var name = ResourceTable.NameOf("layout", resource) ?? throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is not a layout in " + (Application.ResourceType?.FullName ?? "the app's Resource class (not found)"));
        var path = LayoutPath(name);
        return InflateRoot(Load(path).Root, path, root, attachToRoot);
    }

    static string LayoutPath(string name) =>
        ResourceTable.FindFile("layout", name) ?? throw new InflateException("layout file not found: " + System.IO.Path.Combine(ResourceTable.ResDir, "layout", name + ".xml"));

    internal static XDocument Load(string path)
    {
        try { return XDocument.Load(path, LoadOptions.SetLineInfo); }
        catch (XmlException e) { throw new InflateException(path + ": " + e.Message, e); }
    }

    static string Pos(XElement e, string file) => System.IO.Path.GetFileName(file) + ":" + ((IXmlLineInfo)e).LineNumber;

    View InflateRoot(XElement el, string file, ViewGroup root, bool attach)
    {
        if (el.Name.LocalName == "merge")
        {
            if (root == null || !attach) throw new InflateException(Pos(el, file) + ": <merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
            InflateChildren(el, file, root);
            return root;
        }
        var attrs = new XmlAttributeSet(el, file);
        var view = CreateView(el, attrs, file);
        ViewGroup.LayoutParams lp = null;
        if (root != null)
        {
            lp = root.GenerateLayoutParams(attrs);
            if (!attach) view.LayoutParameters = lp;
        }
        InflateChildren(el, file, view);
        if (root != null && attach) { root.AddView(view, lp); return root; }
        return view;
    }

    void InflateChildren(XElement parent, string file, View parentView)
    {
        foreach (var c in parent.Elements())
        {
            var name = c.Name.LocalName;
            // These two elements are dropped without effect here. Android gives the parent view
            // focus for requestFocus and sets a keyed tag on it for tag.
            if (name == "requestFocus" || name == "tag") continue;
            if (!(parentView is ViewGroup group)) throw new InflateException(Pos(c, file) + ": " + parentView.GetType().Name + " cannot hold child views");
            if (name == "merge") throw new InflateException(Pos(c, file) + ": <merge /> must be the root element");
            if (name == "include") { Include(c, file, group); continue; }
            var attrs = new XmlAttributeSet(c, file);
            var v = CreateView(c, attrs, file);
            var lp = group.GenerateLayoutParams(attrs);
            InflateChildren(c, file, v);
            group.AddView(v, lp);
        }
    }

    void Include(XElement inc, string file, ViewGroup parent)
    {
        var layout = (string)inc.Attribute("layout") ?? throw new InflateException(Pos(inc, file) + ": <include /> without a layout");
        var path = LayoutPath(layout.Substring(layout.IndexOf('/') + 1));
        var root = Load(path).Root;
        if (root.Name.LocalName == "merge") { InflateChildren(root, path, parent); return; }
        var incAttrs = new XmlAttributeSet(inc, file);
        var attrs = new XmlAttributeSet(root, path);
        var v = CreateView(root, attrs, path);
        var lp = Attr.Raw(incAttrs, "layout_width") != null && Attr.Raw(incAttrs, "layout_height") != null ? parent.GenerateLayoutParams(incAttrs) : parent.GenerateLayoutParams(attrs);
        InflateChildren(root, path, v);
        if (Attr.Raw(incAttrs, "id") is string id) v.Id = Attr.Id(id);
        if (Attr.Get(incAttrs, "visibility") is string vis) v.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        parent.AddView(v, lp);
    }

    View CreateView(XElement el, IAttributeSet attrs, string file)
    {
        var name = el.Name.LocalName == "view" ? (string)el.Attribute("class") : el.Name.LocalName;
        var type = ResolveType(name) ?? throw new InflateException(Pos(el, file) + ": Error inflating class " + name + " (no such View type loaded)");
        View v;
        try
        {
            // A View type without a (Context, IAttributeSet) constructor is built through its
            // (Context) constructor and gets none of its XML attributes. Android instead fails
            // with an InflateException when that two-argument constructor is missing.
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            v = ctor != null ? (View)ctor.Invoke(new object[] { Context, attrs }) : (View)Activator.CreateInstance(type, Context);
        }
        catch (TargetInvocationException e)
        {
            throw new InflateException(Pos(el, file) + ": Error inflating class " + name + ": " + e.InnerException?.Message, e.InnerException);
        }
        ViewCreated?.Invoke(v, attrs);
        return v;
    }

    static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
    static Dictionary<string, Type> _index;
    static int _indexed;
    static bool _loadedFolder;

    internal static Type ResolveType(string name)
    {
        lock (TypeCache)
        {
            if (TypeCache.TryGetValue(name, out var t)) return t;
            t = Lookup(name);
            if (t == null && !_loadedFolder)
            {
                _loadedFolder = true;
                var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
                foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    if (!loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(dll)))
                        try { AssemblyLoadContext.Default.LoadFromAssemblyPath(dll); } catch (Exception) { }
                t = Lookup(name);
            }
            if (t != null) TypeCache[name] = t;
            return t;
        }
    }

    static Type Lookup(string name)
    {
        var index = Index();
        var candidates = name.Contains('.')
            ? new[] { name, name.StartsWith("com.google.android.material.") ? "Google.Android.Material." + name.Substring(28) : name }
            : new[] { "Android.Widget." + name, "Android.Webkit." + name, "Android.Views." + name };
        foreach (var c in candidates)
            if (index.TryGetValue(c.ToLowerInvariant(), out var t)) return t;
        var simple = name.Substring(name.LastIndexOf('.') + 1);
        var same = index.Values.Distinct().Where(x => string.Equals(x.Name, simple, StringComparison.OrdinalIgnoreCase)).ToList();
        return same.Count == 1 ? same[0] : null;
    }

    static Dictionary<string, Type> Index()
    {
        var asms = AppDomain.CurrentDomain.GetAssemblies();
        if (_index != null && asms.Length == _indexed) return _index;
        var d = new Dictionary<string, Type>();
        foreach (var a in asms.Where(a => !a.IsDynamic))
        {
            Type[] types;
            try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                d.TryAdd(t.FullName.Replace('+', '.').ToLowerInvariant(), t);
                if (t.GetCustomAttribute<RegisterAttribute>(false) is { } reg) d.TryAdd(reg.Name.Replace('/', '.').ToLowerInvariant(), t);
            }
        }
        _indexed = asms.Length;
        return _index = d;
    }
}

// The attributes of one layout element. A null namespace matches any namespace but tools:.
internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
{
    const string ToolsNs = "http://schemas.android.com/tools";
    readonly XAttribute[] _attrs;
    readonly string _pos;

    public XmlAttributeSet(XElement e, string file)
    {
        _attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
        _pos = "Binary XML file " + System.IO.Path.GetFileName(file) + " line #" + ((IXmlLineInfo)e).LineNumber;
    }

    public int AttributeCount => _attrs.Length;
    public string PositionDescription => _pos;
    public string IdAttribute => GetAttributeValue(Attr.AndroidNs, "id");
    public string ClassAttribute => GetAttributeValue("", "class");
    public string GetAttributeName(int index) => _attrs[index].Name.LocalName;
    public string GetAttributeNamespace(int index) => _attrs[index].Name.NamespaceName;
    public string GetAttributeValue(int index) => _attrs[index].Value;
    public string GetAttributeValue(string namespaceURI, string name) =>
        _attrs.FirstOrDefault(a => a.Name.LocalName == name && (namespaceURI == null ? a.Name.NamespaceName != ToolsNs : a.Name.NamespaceName == namespaceURI))?.Value;
    public bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue)
    {
        var v = ResourceTable.Resolve(GetAttributeValue(namespaceURI, attribute));
        return v == null ? defaultValue : v == "true";
    }
    public int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue) =>
        int.TryParse(ResourceTable.Resolve(GetAttributeValue(namespaceURI, attribute)), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
    public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue)
    {
        var v = GetAttributeValue(namespaceURI, attribute);
        return v != null && v.StartsWith("@") ? ResourceTable.IdOfReference(v) : defaultValue;
    }
    public override string ToString() => _pos;
}

// Attribute reading shared by the views' (Context, IAttributeSet) constructors.
internal static class Attr
{
    public const string AndroidNs = "http://schemas.android.com/apk/res/android";

    public static string Raw(IAttributeSet a, string name) => a == null ? null : a.GetAttributeValue(AndroidNs, name) ?? a.GetAttributeValue(null, name);
    public static string Get(IAttributeSet a, string name) => ResourceTable.Resolve(Raw(a, name));
    public static bool Bool(IAttributeSet a, string name, bool def) { var v = Get(a, name); return v == null ? def : v == "true"; }
    public static float Float(IAttributeSet a, string name, float def) => float.TryParse(Get(a, name), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : def;
    public static int Int(IAttributeSet a, string name, int def) => int.TryParse(Get(a, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : def;
    public static int Id(string reference) => ResourceTable.IdOfReference(reference);
    public static int ResId(IAttributeSet a, string name) => Raw(a, name) is string v && v.StartsWith("@") ? Id(v) : 0;

    public static int Dimension(string v, int def)
    {
        if (string.IsNullOrEmpty(v)) return def;
        if (v == "match_parent" || v == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
        if (v == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
        var unit = new string(v.Reverse().TakeWhile(char.IsLetter).Reverse().ToArray());
        if (!float.TryParse(v.Substring(0, v.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out var n)) return def;
        var m = Resources.App.DisplayMetrics;
        // Units other than dp, dip and sp (px, pt, in, mm) are taken as plain pixels here. Android
        // scales pt, in and mm by the screen's dpi.
        return (int)Math.Round(unit switch { "dp" or "dip" => n * m.Density, "sp" => n * m.ScaledDensity, _ => n });
    }

    public static int Gravity(string v)
    {
        if (string.IsNullOrEmpty(v)) return 0;
        int g = 0;
        foreach (var p in v.Split('|'))
            g |= p.Trim() switch
            {
                "left" => 3, "right" => 5, "top" => 48, "bottom" => 80, "center" => 17, "center_vertical" => 16, "center_horizontal" => 1,
                "start" => 8388611, "end" => 8388613, "fill" => 119, "fill_vertical" => 112, "fill_horizontal" => 7, _ => 0,
            };
        return g;
    }

    public static T Fill<T>(T lp, IAttributeSet a) where T : ViewGroup.MarginLayoutParams
    {
        // A missing layout_width or layout_height becomes 0 here. Android's layout params throw a
        // runtime exception asking the layout to supply the attribute.
        lp.Width = Dimension(Get(a, "layout_width"), 0);
        lp.Height = Dimension(Get(a, "layout_height"), 0);
        int all = Dimension(Get(a, "layout_margin"), 0);
        int h = Dimension(Get(a, "layout_marginHorizontal"), all), vert = Dimension(Get(a, "layout_marginVertical"), all);
        lp.SetMargins(Dimension(Get(a, "layout_marginLeft") ?? Get(a, "layout_marginStart"), h), Dimension(Get(a, "layout_marginTop"), vert),
            Dimension(Get(a, "layout_marginRight") ?? Get(a, "layout_marginEnd"), h), Dimension(Get(a, "layout_marginBottom"), vert));
        return lp;
    }
}
