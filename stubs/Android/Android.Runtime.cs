// Android stand-in (plain replacement for Mono.Android, which can't be had here): Android.Runtime, Android (Resource, Manifest), Android.Util, Android.Database and namespaces the Droid files only import.
using System;
using System.Text;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2, DoNotRegister = 16 }

    // Java name of a type or member; the inflater also matches layout element names against it.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    public static class ResourceIdManager
    {
        // No-op: resource ids are the app's Resource constants as they are.
        public static void UpdateIdValues() { }
    }
}

namespace Android
{
    // Framework resource ids.
    public sealed partial class Resource
    {
        public sealed class Id { public const int Content = 16908290; }
        public sealed class Style { public const int Theme = 16973829; }
    }

    public sealed class Manifest
    {
        public sealed class Permission { public const string Camera = "android.permission.CAMERA"; }
    }
}

namespace Android.Util
{
    // Logcat: writes "L/tag: message" to standard output.
    public static class Log
    {
        /// <summary>
        /// Android's Log methods return the number of bytes written to the log buffer. This stub
        /// returns the character count of the printed line, and nothing reaches logcat.
        /// </summary>
        static int Write(char level, string tag, string msg)
        {
            var line = level + "/" + tag + ": " + msg;
            Console.WriteLine(line);
            return line.Length;
        }
        public static int Verbose(string tag, string msg) => Write('V', tag, msg);
        public static int Debug(string tag, string msg) => Write('D', tag, msg);
        public static int Info(string tag, string msg) => Write('I', tag, msg);
        public static int Warn(string tag, string msg) => Write('W', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);
    }

    [Flags]
    public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, Crlf = 4, UrlSafe = 8, NoClose = 16 }

    public static class Base64
    {
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            var s = Convert.ToBase64String(input);
            if (flags.HasFlag(Base64Flags.UrlSafe)) s = s.Replace('+', '-').Replace('/', '_');
            if (flags.HasFlag(Base64Flags.NoPadding)) s = s.TrimEnd('=');
            if (flags.HasFlag(Base64Flags.NoWrap)) return s;
            var nl = flags.HasFlag(Base64Flags.Crlf) ? "\r\n" : "\n";
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i += 76) sb.Append(s, i, Math.Min(76, s.Length - i)).Append(nl);
            return sb.ToString();
        }
    }

    // The attributes of a layout XML element (local names; a null namespace matches any).
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string PositionDescription { get; }
        string IdAttribute { get; }
        string ClassAttribute { get; }
        string GetAttributeName(int index);
        string GetAttributeNamespace(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceURI, string name);
        bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);
        int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue);
        int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density;
        public int DensityDpi;
        public int HeightPixels;
        public int WidthPixels;
        public float ScaledDensity;
        public void SetTo(DisplayMetrics o) { Density = o.Density; DensityDpi = o.DensityDpi; HeightPixels = o.HeightPixels; WidthPixels = o.WidthPixels; ScaledDensity = o.ScaledDensity; }
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId;
        public int Data;
        public int Type;
    }
}

namespace Android.Database
{
    // Told when an adapter's data changes (list views rebuild their rows).
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}

namespace Android.Views.InputMethods { public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 } }

// Namespaces the Droid files import without using anything from them; each holds one plain type so the import resolves.
namespace Android.Net.Sip { public sealed class SipManager : Java.Lang.Object { SipManager() { } } }
namespace Android.Hardware.Biometrics { public sealed class BiometricManager : Java.Lang.Object { BiometricManager() { } } }
namespace Android.Telephony { public sealed class TelephonyManager : Java.Lang.Object { TelephonyManager() { } } }
namespace Android.Media { public sealed class RingtoneManager : Java.Lang.Object { RingtoneManager() { } } }
namespace Android.Icu.Lang { public sealed class UCharacter : Java.Lang.Object { UCharacter() { } } }
namespace Android.Text.Method { public class PasswordTransformationMethod : Java.Lang.Object { } }
namespace Android.Views.Animations { public class LinearInterpolator : Java.Lang.Object { } }
namespace Android.Provider { public sealed class Settings : Java.Lang.Object { Settings() { } public const string ActionSettings = "android.settings.SETTINGS"; } }
