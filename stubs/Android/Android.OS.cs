// Android stand-in (plain replacement for Mono.Android, which can't be had here): Android.OS (Bundle, Build), Android.Net (Uri, Http.SslError), Android.Text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    // A string-keyed map of values with typed Put/Get.
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _map = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other._map) _map[kv.Key] = kv.Value; }

        T Get<T>(string key, T def) => _map.TryGetValue(key, out var v) && v is T t ? t : def;
        public ICollection<string> KeySet() => _map.Keys.ToList();
        public bool ContainsKey(string key) => _map.ContainsKey(key);
        public void Remove(string key) => _map.Remove(key);
        // The value boxed as a Java object (Boolean, Integer, Float, String ...), or null.
        public Java.Lang.Object Get(string key) => _map.TryGetValue(key, out var v) ? Java.Lang.Object.Box(v) : null;
        internal void PutRaw(string key, object value) => _map[key] = value;

        public void PutString(string key, string value) => _map[key] = value;
        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => _map.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public void PutStringArray(string key, string[] value) => _map[key] = value;
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
        public void PutInt(string key, int value) => _map[key] = value;
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public void PutLong(string key, long value) => _map[key] = value;
        public long GetLong(string key) => Get(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public void PutBoolean(string key, bool value) => _map[key] = value;
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public void PutBundle(string key, Bundle value) => _map[key] = value;
        public Bundle GetBundle(string key) => Get<Bundle>(key, null);

        public override string ToString() => "Bundle[{" + string.Join(", ", _map.Select(kv => kv.Key + "=" + Java.Lang.Object.Box(kv.Value))) + "}]";
    }

    public enum BuildVersionCodes
    {
        JellyBean = 16, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// SdkInt is fixed at 33 in this stub, whatever device is running, so version checks
            /// against levels up to 33 always pass. On Android it reports the API level of the
            /// running device.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    // Present because a Droid file aliases it.
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Net
{
    // An immutable URI reference, kept as the text it was parsed from.
    public sealed class Uri : Java.Lang.Object
    {
        readonly string _text;
        readonly System.Uri _abs;
        Uri(string text)
        {
            _text = text ?? "";
            System.Uri.TryCreate(_text, UriKind.Absolute, out _abs);
        }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public string Scheme { get { int i = _text.IndexOf(':'); int s = _text.IndexOfAny(new[] { '/', '?', '#' }); return i > 0 && (s < 0 || i < s) ? _text.Substring(0, i) : null; } }
        bool Hierarchical { get { var sc = Scheme; return _abs != null && sc != null && _text.Length > sc.Length + 1 && _text[sc.Length + 1] == '/'; } }
        public string Host => Hierarchical && _abs.Host.Length > 0 ? _abs.Host : null;
        /// <summary>
        /// Android's getPath and getQuery return decoded text. This gives System.Uri's
        /// AbsolutePath, and Query below gives System.Uri's Query; both keep percent escapes, so
        /// "%20" stays as it is.
        /// </summary>
        public string Path => Hierarchical ? _abs.AbsolutePath : null;
        public string Query => _abs != null && _abs.Query.Length > 1 ? _abs.Query.Substring(1) : null;
        public override string ToString() => _text;
        public override bool Equals(object obj) => obj is Uri u && u._text == _text;
        public override int GetHashCode() => _text.GetHashCode();
    }
}

namespace Android.Net.Http
{
    public enum SslErrorType { NotYetValid = 0, Expired = 1, IdMismatch = 2, Untrusted = 3, DateInvalid = 4, Invalid = 5 }

    public class SslError : Java.Lang.Object
    {
        public SslError(SslErrorType error, string url) { PrimaryError = error; Url = url; }
        public SslErrorType PrimaryError { get; }
        public string Url { get; }
        public override string ToString() => "primary error: " + (int)PrimaryError + " url: " + Url;
    }
}

namespace Android.Text
{
    // The text of an edit field, as handed to AfterTextChanged.
    public interface IEditable
    {
        int Length();
    }

    internal sealed class Editable : Java.Lang.Object, IEditable
    {
        readonly string _s;
        public Editable(string s) { _s = s ?? ""; }
        public int Length() => _s.Length;
        public override string ToString() => _s;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount) { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }
}
