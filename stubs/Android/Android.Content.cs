// Android stand-in (plain replacement for Mono.Android, which can't be had here): Android.Content (Context, Intent), .PM (PackageManager reading the manifest), .Res (Resources from the app's Resource class and Resources/values).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";
        public const string WindowService = "window";
        public const string LayoutInflaterService = "layout_inflater";

        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual string PackageName => PackageManager.Manifest.Package;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual Resources Resources => Resources.App;
        public virtual Resources.Theme Theme => Resources.Theme.Default;
        public virtual Context ApplicationContext => Application.Context;
        // As on Android, the cache folder is made when it is asked for.
        public Java.IO.File CacheDir => new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "cache")).FullName);
        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// Only these four names give a service. Any other name, such as "connectivity" or
        /// "clipboard", gives null here, whereas Android returns that system service.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            AlarmService => AlarmManager.Instance,
            NotificationService => NotificationManager.Instance,
            WindowService => WindowManagerImpl.Instance,
            LayoutInflaterService => LayoutInflater.From(this),
            _ => null,
        };

        // Hands the intent to Application.StartActivityHandler (or prints it).
        public virtual void StartActivity(Intent intent) => Application.Dispatch(Application.StartActivityHandler, "startActivity", intent);

        // Hands the intent to Application.StartServiceHandler (or prints it).
        public virtual ComponentName StartService(Intent service)
        {
            Application.Dispatch(Application.StartServiceHandler, "startService", service);
            return service.Component;
        }
    }

    public class ContextWrapper : Context
    {
        readonly Context _base;
        protected ContextWrapper() { }
        public ContextWrapper(Context @base) { _base = @base; }
        protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Context BaseContext => _base ?? (this is Application ? this : Application.Context);
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public ComponentName(Context pkg, System.Type cls) : this(pkg?.PackageName ?? PackageManager.Manifest.Package, cls.FullName) { }
        public string PackageName { get; }
        public string ClassName { get; }
        public string FlattenToString() => PackageName + "/" + ClassName;
        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, ClearTask = 0x8000, ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000,
    }

    // Action, data, type, flags, component (with its class as a Type), categories, extras and selector.
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle _extras;
        readonly List<string> _categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public static Intent CreateChooser(Intent target, string title) { var chooser = new Intent(ActionChooser); chooser.PutExtra(ExtraIntent, target); chooser.PutExtra(ExtraTitle, title); return chooser; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, System.Type type) { SetClass(packageContext, type); }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; Component = o.Component; ComponentType = o.ComponentType;
            Selector = o.Selector; Package = o.Package; _categories.AddRange(o._categories);
            if (o._extras != null) _extras = new Bundle(o._extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; private set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        // The activity/service class of an explicit intent.
        public System.Type ComponentType { get; set; }
        public Intent Selector { get; set; }
        public string Package { get; set; }
        public ICollection<string> Categories => _categories.Count == 0 ? null : _categories;
        public Bundle Extras => _extras;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { if (!_categories.Contains(category)) _categories.Add(category); return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent SetClass(Context packageContext, System.Type cls)
        {
            ComponentType = cls;
            Component = new ComponentName(packageContext, cls);
            return this;
        }

        Intent Put(string name, object value) { (_extras ??= new Bundle()).PutRaw(name, value); return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, Intent value) => Put(name, value);
        public bool HasExtra(string name) => _extras != null && _extras.ContainsKey(name);
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public string[] GetStringArrayExtra(string name) => _extras?.GetStringArray(name);
        public int GetIntExtra(string name, int defaultValue) => _extras?.GetInt(name, defaultValue) ?? defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras?.GetBoolean(name, defaultValue) ?? defaultValue;

        // As Android compares intents for pending intents: all but the extras and flags.
        public bool FilterEquals(Intent other) =>
            other != null && Action == other.Action && Data?.ToString() == other.Data?.ToString() && Type == other.Type && Package == other.Package
            && ComponentType == other.ComponentType && _categories.ToHashSet().SetEquals(other._categories);

        // The stand-in device has an app for every action: explicit intents resolve to their component.
        public ComponentName ResolveActivity(PackageManager pm) =>
            Component ?? (Action != null ? new ComponentName("device", Action) : null);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (_categories.Count > 0) parts.Add("cat=[" + string.Join(",", _categories) + "]");
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Component != null) parts.Add("cmp=" + Component.FlattenToString());
            if (_extras != null) parts.Add("extras=" + _extras);
            if (Selector != null) parts.Add("sel=" + Selector);
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 4, Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Sensor = 4, SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14,
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum Permission { Granted = 0, Denied = -1 }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName;
        public Bundle MetaData;
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName;
        [Obsolete] public int VersionCode;
        public long LongVersionCode { get; set; }
        public ApplicationInfo ApplicationInfo;
    }

    // Answers from the app's AndroidManifest.xml (ManifestPath).
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        static string _path;
        static ManifestData _manifest;

        public class NameNotFoundException : Java.Lang.Throwable { public NameNotFoundException(string name) : base(name) { } }

        // The manifest read; default: Properties/AndroidManifest.xml, else AndroidManifest.xml, else the first one found under AppContext.BaseDirectory.
        public static string ManifestPath
        {
            get
            {
                if (_path != null) return _path;
                var b = AppContext.BaseDirectory;
                foreach (var p in new[] { System.IO.Path.Combine(b, "Properties", "AndroidManifest.xml"), System.IO.Path.Combine(b, "AndroidManifest.xml") })
                    if (File.Exists(p)) return p;
                try { return Directory.EnumerateFiles(b, "AndroidManifest.xml", SearchOption.AllDirectories).FirstOrDefault(); }
                catch (IOException) { return null; }
            }
            set { _path = value; _manifest = null; }
        }

        internal sealed class ManifestData
        {
            public string Package;
            public string VersionName;
            public int VersionCode;
            public Bundle MetaData;
        }

        internal static ManifestData Manifest
        {
            get
            {
                if (_manifest != null) return _manifest;
                var m = new ManifestData { Package = (Assembly.GetEntryAssembly()?.GetName().Name ?? "app").ToLowerInvariant() };
                var path = ManifestPath;
                if (path == null || !File.Exists(path)) { Log.Warn("PackageManager", "no AndroidManifest.xml found (" + (path ?? AppContext.BaseDirectory) + ")"); return _manifest = m; }
                XNamespace a = "http://schemas.android.com/apk/res/android";
                var root = XDocument.Load(path).Root;
                m.Package = (string)root.Attribute("package") ?? m.Package;
                m.VersionName = (string)root.Attribute(a + "versionName");
                int.TryParse((string)root.Attribute(a + "versionCode"), NumberStyles.Integer, CultureInfo.InvariantCulture, out m.VersionCode);
                foreach (var md in root.Element("application")?.Elements("meta-data") ?? Enumerable.Empty<XElement>())
                {
                    var name = (string)md.Attribute(a + "name");
                    if (name == null) continue;
                    m.MetaData ??= new Bundle();
                    var res = (string)md.Attribute(a + "resource");
                    m.MetaData.PutRaw(name, res != null ? ResourceTable.IdOfReference(res) : TypedValue((string)md.Attribute(a + "value") ?? ""));
                }
                return _manifest = m;
            }
        }

        // Types a meta-data value as Android does: booleans, integers, floats, string resources, else the string.
        static object TypedValue(string v)
        {
            if (v == "true") return true;
            if (v == "false") return false;
            if (int.TryParse(v, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var i)) return i;
            if (v.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && int.TryParse(v.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out i)) return i;
            if (v.Length > 0 && char.IsDigit(v[v.Length - 1]) && v.Count(c => c == '.') == 1 && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) return f;
            if (v.StartsWith("@")) return ResourceTable.Resolve(v) ?? v;
            return v;
        }

        /// <summary>
        /// Only the app's own package is known. Any other name throws NameNotFoundException here,
        /// whereas Android answers for every installed package.
        /// </summary>
        void Check(string packageName) { if (packageName != Manifest.Package) throw new NameNotFoundException(packageName); }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            Check(packageName);
            var m = Manifest;
#pragma warning disable 612
            return new PackageInfo { PackageName = m.Package, VersionName = m.VersionName, VersionCode = m.VersionCode, LongVersionCode = m.VersionCode, ApplicationInfo = GetApplicationInfo(packageName, flags) };
#pragma warning restore 612
        }

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            Check(packageName);
            var md = Manifest.MetaData;
            return new ApplicationInfo { PackageName = Manifest.Package, MetaData = flags.HasFlag(PackageInfoFlags.MetaData) && md != null ? new Bundle(md) : null };
        }

        // An intent for the activity marked [Activity(MainLauncher = true)].
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName != Manifest.Package) return null;
            var launcher = ResourceTable.AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null) return null;
            var i = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName);
            return i.SetClass(Application.Context, launcher);
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { Orientation = o.Orientation; }
        /// <summary>
        /// A new Configuration here starts as portrait. On Android, a new Configuration has an
        /// undefined orientation.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    // The app's resources: ids from its Resource class, values from Resources/values/*.xml.
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources();
        Resources() { }

        public class NotFoundException : Java.Lang.Throwable { public NotFoundException(string message) : base(message) { } }

        public sealed class Theme : Java.Lang.Object
        {
            internal static readonly Theme Default = new Theme();
            // No theme attributes are known: always false.
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) => false;
        }

        public Configuration Configuration { get; } = new Configuration();

        // A 1080x1920 (portrait) screen at 480 dpi.
        public DisplayMetrics DisplayMetrics
        {
            get
            {
                bool land = Configuration.Orientation == Orientation.Landscape;
                return new DisplayMetrics { Density = 3f, DensityDpi = 480, ScaledDensity = 3f, WidthPixels = land ? 1920 : 1080, HeightPixels = land ? 1080 : 1920 };
            }
        }

        string Value(string kind, int id)
        {
            var n = ResourceTable.NameOf(kind, id);
            var v = n != null ? ResourceTable.GetValue(kind, n) : null;
            return v ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public string GetString(int id) => Value("string", id);
        /// <summary>
        /// An unknown id gives black in this stub, whereas Android throws
        /// Resources.NotFoundException. The overload that takes a theme ignores the theme.
        /// </summary>
        public Color GetColor(int id) { var n = ResourceTable.NameOf("color", id); var v = n != null ? ResourceTable.GetValue("color", n) : null; return v != null ? Color.ParseColor(v) : Color.Black; }
        public Color GetColor(int id, Theme theme) => GetColor(id);
        /// <summary>
        /// Each id, even an unknown one, gives a drawable here. Android throws
        /// Resources.NotFoundException for an id it lacks, and uses the theme, which both overloads
        /// ignore.
        /// </summary>
        public Drawable GetDrawable(int id) => new ResourceDrawable(id);
        public Drawable GetDrawable(int id, Theme theme) => new ResourceDrawable(id);
        /// <summary>
        /// The defPackage argument is ignored here. Because GetId falls back to a match that
        /// ignores case, "BtnLogin" can find "btnLogin", where Android needs the exact name.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var i = name.IndexOf('/');
            return i > 0 ? ResourceTable.GetId(name.Substring(0, i).Split(':').Last(), name.Substring(i + 1), false) : ResourceTable.GetId(defType, name, false);
        }
        // The resource's name (e.g. "btnLogin"), or null for an id not in the app's Resource class.
        public string GetResourceEntryName(int resid) => ResourceTable.NameOf(resid)?.Name;
        /// <summary>
        /// For an id the app does not define, these give null here, whereas Android's
        /// getResourceTypeName and getResourceName throw Resources.NotFoundException.
        /// </summary>
        public string GetResourceTypeName(int resid) => ResourceTable.NameOf(resid)?.Kind;
        public string GetResourceName(int resid) => ResourceTable.NameOf(resid) is { } n ? PackageManager.Manifest.Package + ":" + n.Kind + "/" + n.Name : null;
    }

    // Reads resource ids from the app's Resource class (by reflection) and values from Resources/values/*.xml.
    internal static class ResourceTable
    {
        static readonly object Gate = new object();
        static Type _type;
        static Dictionary<string, Dictionary<string, int>> _ids;
        static Dictionary<int, (string Kind, string Name)> _names;
        static Dictionary<string, string> _values;
        static int _next = 0x7f990000;

        internal static string ResDir => System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static IEnumerable<Type> AppTypes() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && a != typeof(ResourceTable).Assembly && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft"))
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } });

        static int _scannedAssemblies;
        public static Type ResourceType
        {
            get
            {
                lock (Gate)
                {
                    var n = AppDomain.CurrentDomain.GetAssemblies().Length;
                    if (_type == null && n != _scannedAssemblies)
                    {
                        _scannedAssemblies = n;
                        _type = AppTypes().FirstOrDefault(t => t.Name == "Resource" && t.IsClass && (t.GetNestedType("Layout") != null || t.GetNestedType("Id") != null));
                    }
                    return _type;
                }
            }
            set { lock (Gate) { _type = value; _ids = null; } }
        }

        static string KindOf(string nested) => nested switch
        {
            "Attribute" => "attr", "Dimension" => "dimen", "Boolean" => "bool", "Animation" => "anim", _ => nested.ToLowerInvariant(),
        };

        static readonly Dictionary<string, int> MadeUp = new Dictionary<string, int>();

        static void Load()
        {
            if (_ids != null) return;
            var type = ResourceType;
            var ids = new Dictionary<string, Dictionary<string, int>>();
            var names = new Dictionary<int, (string, string)>();
            foreach (var t in type?.GetNestedTypes() ?? Type.EmptyTypes)
            {
                var kind = KindOf(t.Name);
                var d = ids.TryGetValue(kind, out var x) ? x : ids[kind] = new Dictionary<string, int>();
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var v = (int)f.GetValue(null);
                    d[f.Name] = v;
                    if (kind != "styleable") names.TryAdd(v, (kind, f.Name));
                }
            }
            foreach (var kv in MadeUp)
            {
                var kn = kv.Key.Split('/');
                names.TryAdd(kv.Value, (kn[0], kn[1]));
            }
            _names = names;
            if (type != null) _ids = ids;
            else _emptyIds = ids;
        }

        static Dictionary<string, Dictionary<string, int>> _emptyIds;

        public static int GetId(string kind, string name, bool create)
        {
            lock (Gate)
            {
                Load();
                var all = _ids ?? _emptyIds;
                if (all.TryGetValue(kind, out var d))
                {
                    if (d.TryGetValue(name, out var id)) return id;
                    var ci = d.FirstOrDefault(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase));
                    if (ci.Key != null) return ci.Value;
                }
                if (MadeUp.TryGetValue(kind + "/" + name, out var m)) return m;
                if (!create) return 0;
                m = _next++;
                MadeUp[kind + "/" + name] = m;
                _names[m] = (kind, name);
                return m;
            }
        }

        // The name of an id of one kind ("layout", "string" ...), or null.
        public static string NameOf(string kind, int id)
        {
            lock (Gate)
            {
                Load();
                if ((_ids ?? _emptyIds).TryGetValue(kind, out var d))
                    foreach (var kv in d) if (kv.Value == id) return kv.Key;
                foreach (var kv in MadeUp) if (kv.Value == id && kv.Key.StartsWith(kind + "/")) return kv.Key.Substring(kind.Length + 1);
                return null;
            }
        }

        public static (string Kind, string Name)? NameOf(int id)
        {
            lock (Gate) { Load(); return _names.TryGetValue(id, out var n) ? n : null; }
        }

        // "@+id/x", "@id/x", "@android:id/x", "@layout/x" ... to the id (ids are made up for names the Resource class lacks).
        public static int IdOfReference(string reference)
        {
            var r = reference.TrimStart('@', '+');
            var slash = r.IndexOf('/');
            if (slash < 0) return int.TryParse(r, out var n) ? n : 0;
            var kind = r.Substring(0, slash);
            var name = r.Substring(slash + 1);
            if (kind.StartsWith("android:"))
            {
                var f = typeof(Android.Resource).GetNestedType(char.ToUpperInvariant(kind[8]) + kind.Substring(9))?.GetFields()
                    .FirstOrDefault(x => string.Equals(x.Name.Replace("_", ""), name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
                return f != null ? (int)f.GetValue(null) : GetId(kind, name, true);
            }
            return GetId(kind, name, kind == "id" || reference.StartsWith("@+"));
        }

        static void LoadValues()
        {
            if (_values != null) return;
            var v = new Dictionary<string, string>();
            var dir = System.IO.Path.Combine(ResDir, "values");
            if (Directory.Exists(dir))
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                    foreach (var e in XDocument.Load(file).Root?.Elements() ?? Enumerable.Empty<XElement>())
                    {
                        var name = (string)e.Attribute("name");
                        if (name == null) continue;
                        var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") ?? "item" : e.Name.LocalName;
                        v[kind + "/" + name] = kind == "string" ? Unescape(string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n.ToString()))) : e.Value.Trim();
                    }
            _values = v;
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\\\", "\\");
        }

        // The value of a string/color/dimen/bool/integer resource, references followed.
        public static string GetValue(string kind, string name)
        {
            lock (Gate)
            {
                LoadValues();
                for (int hop = 0; hop < 8; hop++)
                {
                    if (!_values.TryGetValue(kind + "/" + name, out var val) && !_values.TryGetValue("item/" + name, out val))
                    {
                        var k = _values.Keys.FirstOrDefault(x => string.Equals(x, kind + "/" + name, StringComparison.OrdinalIgnoreCase));
                        if (k == null) return null;
                        val = _values[k];
                    }
                    if (!val.StartsWith("@") || val.IndexOf('/') < 0) return val;
                    kind = val.Substring(1, val.IndexOf('/') - 1);
                    name = val.Substring(val.IndexOf('/') + 1);
                }
                return null;
            }
        }

        // A literal stays as it is; "@string/x" (and other value references) become the value; "?attr" gives null.
        public static string Resolve(string raw)
        {
            if (raw == null || raw.Length == 0) return raw;
            if (raw[0] == '?') return null;
            if (raw[0] != '@') return raw.StartsWith("\\@") || raw.StartsWith("\\?") ? raw.Substring(1) : raw;
            var slash = raw.IndexOf('/');
            if (slash < 0) return raw;
            var kind = raw.Substring(1, slash - 1);
            var name = raw.Substring(slash + 1);
            if (kind.StartsWith("android:")) return name;
            return GetValue(kind, name) ?? raw;
        }

        // A file in a resource folder, matched without regard to case.
        public static string FindFile(string folder, string name)
        {
            var dir = System.IO.Path.Combine(ResDir, folder);
            var p = System.IO.Path.Combine(dir, name + ".xml");
            if (File.Exists(p)) return p;
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
        }
    }
}
