// MvvmCross replacement (MvvmCross and its plugins are not served here): localization, main
// thread dispatch, visibility, value converters, reachability and small base helpers.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    /// <summary>
    /// Stands in for a few MvvmCross pieces: a main-thread dispatcher, boolean coercion,
    /// localization, value converter bases and empty interfaces or classes. The dispatcher wraps
    /// each action as a task and hands it to MvxMessengerHub.MainThreadRunner. The task it returns
    /// completes with true when the action succeeds; when the action fails, maskExceptions decides
    /// whether it completes with false or with the exception, and the failure is written to the
    /// console either way. The language binder returns the key itself when no IMvxTextProvider is
    /// registered, and the language converter passes the parameter through when the value is not a
    /// binder.
    /// </summary>
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value) { Value = value; }
        public T Value { get; private set; }
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
    }

    /// <summary>Runs the work through the app's main-thread runner (the platform layer sets it).</summary>
    public class MvxMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
            => ExecuteOnMainThreadAsync(() => { action(); return Task.CompletedTask; }, maskExceptions);

        public Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            var done = new TaskCompletionSource<bool>();
            MvvmCross.Plugin.Messenger.MvxMessengerHub.MainThreadRunner(async () =>
            {
                try
                {
                    await action();
                    done.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"mvx Error: main thread action failed: {ex}");
                    if (maskExceptions) done.TrySetResult(false); else done.TrySetException(ex);
                }
            });
            return done.Task;
        }
    }

    public static class MvxBoolExtensions
    {
        /// <summary>null, false, 0 and empty strings are false; anything else is true.</summary>
        public static bool ConvertToBooleanCore(this object result)
        {
            switch (result)
            {
                case null: return false;
                case bool b: return b;
                case string s: return !string.IsNullOrEmpty(s) && (!bool.TryParse(s, out var parsed) || parsed);
                case int i: return i != 0;
                case long l: return l != 0;
                case double d: return d != 0;
                default: return true;
            }
        }
    }
}

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
        string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);
        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);
        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name, params object[] formatArgs);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
        string GetText(string entryKey, params object[] args);
    }

    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        readonly string _namespaceName;
        readonly string _typeName;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public string GetText(string entryKey) => GetText(entryKey, new object[0]);

        public string GetText(string entryKey, params object[] args)
        {
            if (!Mvx.IoCProvider.TryResolve<IMvxTextProvider>(out var provider))
                return entryKey;
            return args.Length == 0 ? provider.GetText(_namespaceName, _typeName, entryKey) : provider.GetText(_namespaceName, _typeName, entryKey, args);
        }
    }

    /// <summary>Turns a language binder and a key (the parameter) into the text.</summary>
    public class MvxLanguageConverter : MvvmCross.Converters.MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is IMvxLanguageBinder binder ? binder.GetText(parameter as string) : parameter;
    }
}

namespace MvvmCross.UI
{
    public enum MvxVisibility { Visible, Hidden, Collapsed }

    public interface IMvxNativeVisibility
    {
        object ToNative(MvxVisibility visibility);
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value is TFrom from ? from : default, targetType, parameter, culture);
        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => default;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => ConvertBack(value is TTo to ? to : default, targetType, parameter, culture);
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => default;
    }
}

namespace MvvmCross.Plugin.Network.Reachability
{
    public interface IMvxReachability
    {
        bool IsHostReachable(string host);
    }
}

namespace MvvmCross.Plugin
{
    public interface IMvxPluginConfiguration
    {
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message) { }
    }
}

namespace MvvmCross.Views
{
    public interface IMvxView
    {
        MvvmCross.ViewModels.IMvxViewModel ViewModel { get; set; }
    }
}

namespace MvvmCross.Core
{
    public class MvxSettings
    {
    }

    public class MvxStringToTypeParser
    {
    }
}
