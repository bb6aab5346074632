// Android stand-in (plain replacement for Mono.Android, which can't be had here): Java.Lang, Java.Net, Java.IO, Java.Util, Java.Security, Java.Interop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Android.Runtime;

namespace Java.Lang
{
    // Common base of the Java-side types; boxes C# values like Xamarin's conversions do.
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
        public IntPtr Handle { get; }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public override string ToString() => GetType().FullName + "@" + GetHashCode().ToString("x");

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(bool value) => new Boxed(value);
        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(long value) => new Boxed(value);
        public static implicit operator Object(float value) => new Boxed(value);
        public static implicit operator Object(double value) => new Boxed(value);
        public static implicit operator Object(Object[] value) => value == null ? null : new Boxed(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator bool(Object value) => Convert.ToBoolean(Unbox(value), CultureInfo.InvariantCulture);
        public static explicit operator int(Object value) => Convert.ToInt32(Unbox(value), CultureInfo.InvariantCulture);
        public static explicit operator long(Object value) => Convert.ToInt64(Unbox(value), CultureInfo.InvariantCulture);
        public static explicit operator float(Object value) => Convert.ToSingle(Unbox(value), CultureInfo.InvariantCulture);
        public static explicit operator double(Object value) => Convert.ToDouble(Unbox(value), CultureInfo.InvariantCulture);

        internal static object Unbox(Object o) => o is Boxed b ? b.Value : o is String s ? s.ToString() : o;
        internal static Object Box(object v) => v switch
        {
            null => null,
            Object o => o,
            string s => new String(s),
            _ => new Boxed(v),
        };
    }

    // A boxed primitive (Boolean, Integer, Long, Float, Double); ToString formats as Java does.
    internal sealed class Boxed : Object
    {
        public readonly object Value;
        public Boxed(object value) { Value = value; }
        /// <summary>
        /// Whole floats and doubles print with a plain ".0" at any size, so 1e7 gives "10000000.0"
        /// where Java gives "1.0E7"; Java also uses E notation below 10^-3, so 0.0001 gives
        /// "1.0E-4" in Java but "0.0001" here.
        /// </summary>
        public override string ToString() => Value switch
        {
            bool b => b ? "true" : "false",
            float f => f == Math.Floor(f) && !float.IsInfinity(f) ? f.ToString("0.0", CultureInfo.InvariantCulture) : f.ToString("R", CultureInfo.InvariantCulture),
            double d => d == Math.Floor(d) && !double.IsInfinity(d) ? d.ToString("0.0", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => Value?.ToString(),
        };
        public override bool Equals(object obj) => obj is Boxed b && Equals(b.Value, Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public sealed class String : Object
    {
        readonly string _value;
        public String(string value) { _value = value ?? ""; }
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is String s && s._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e?.Message, e);
        public void PrintStackTrace() => Console.Error.WriteLine(ToString());
    }

    public static class JavaSystem
    {
        // Host hook: what System.exit does. Null: the process exits.
        public static Action<int> ExitHandler;
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static void Exit(int status)
        {
            // Java's System.exit never returns, but when ExitHandler is set, control comes back to
            // the caller once the handler ends.
            if (ExitHandler != null) ExitHandler(status);
            else Environment.Exit(status);
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        /// <summary>
        /// Unlike java.io.File, which touches no disk when constructed, this constructor resolves
        /// the path against the current directory and creates the parent folder.
        /// </summary>
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(AbsolutePath)); }
        public string AbsolutePath { get; }
        public override string ToString() => AbsolutePath;
    }

    public class IOException : Java.Lang.Throwable
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException(string message) : base(message) { }
    }
}

namespace Java.Net
{
    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message) { }
    }

    public class URL : Java.Lang.Object
    {
        readonly System.Uri _uri;
        public URL(string spec)
        {
            if (!System.Uri.TryCreate(spec, UriKind.Absolute, out _uri)) throw new MalformedURLException("no protocol: " + spec);
        }
        public URLConnection OpenConnection() => new URLConnection(_uri);
        public override string ToString() => _uri.ToString();
    }

    // Connects (a plain GET, redirects followed, no cookies) the first time its response is read.
    public class URLConnection : Java.Lang.Object
    {
        static readonly HttpClient Http = new HttpClient(new SocketsHttpHandler { UseCookies = false, ConnectTimeout = TimeSpan.FromSeconds(5) }) { Timeout = TimeSpan.FromSeconds(15) };
        readonly System.Uri _uri;
        IDictionary<string, IList<string>> _headers;
        internal URLConnection(System.Uri uri) { _uri = uri; }
        public System.Uri Url => _uri;

        public IDictionary<string, IList<string>> HeaderFields
        {
            get
            {
                if (_headers != null) return _headers;
                try
                {
                    // Only headers go into the map, with no status line under a null key as Java's
                    // HTTP connection gives; a failed read leaves _headers null, so the next read
                    // connects again.
                    using var resp = Http.GetAsync(_uri, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
                    var d = new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in resp.Headers) d[h.Key] = new List<string>(h.Value);
                    foreach (var h in resp.Content.Headers) d[h.Key] = new List<string>(h.Value);
                    return _headers = d;
                }
                catch (System.Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
                {
                    throw new Java.IO.IOException(e.Message, e);
                }
            }
        }
    }

    public static class URLDecoder
    {
        public static string Decode(string s, string enc)
        {
            try { System.Text.Encoding.GetEncoding(enc); }
            catch (ArgumentException) { throw new Java.IO.UnsupportedEncodingException(enc); }
            // The encoding is only checked to exist, and the bytes are always decoded as UTF-8; a
            // bad escape such as "%zz" stays as it is, where Java's URLDecoder throws
            // IllegalArgumentException.
            return s == null ? null : System.Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}

namespace Java.Util
{
    // Present because a Droid file imports Java.Util.
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid _g;
        UUID(Guid g) { _g = g; }
        public static UUID RandomUUID() => new UUID(Guid.NewGuid());
        public override string ToString() => _g.ToString();
    }
}

namespace Java.Security
{
    // Present because Droid files import Java.Security.
    public abstract class MessageDigest : Java.Lang.Object { }
}

namespace Java.Interop
{
    // Names the Java method a managed method is exported as.
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
