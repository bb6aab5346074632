// MvvmCross replacement (MvvmCross is not served here): IMvxLog with its extension calls,
// writing to standard output.
using System;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel { Trace, Debug, Info, Warn, Error, Fatal }

    public interface IMvxLog
    {
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
        bool IsLogLevelEnabled(MvxLogLevel logLevel);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(string name);
    }

    public class MvxConsoleLog : IMvxLog, IMvxLogProvider
    {
        public static bool Enabled { get; set; } = true;

        /// <summary>
        /// The level argument is ignored, so every level is enabled or none is, by the static
        /// Enabled switch, while MvvmCross loggers answer for each level.
        /// </summary>
        public bool IsLogLevelEnabled(MvxLogLevel logLevel) => Enabled;

        public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
        {
            if (!Enabled || messageFunc == null)
                return Enabled;
            var message = messageFunc();
            if (formatParameters != null && formatParameters.Length > 0)
                message = string.Format(message, formatParameters);
            Console.WriteLine($"mvx {logLevel}: {message}{(exception != null ? " " + exception : "")}");
            return true;
        }

        public IMvxLog GetLogFor(string name) => this;
    }

    public static class MvxLogExtensions
    {
        public static void Info(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Info, () => message, null, args);
        public static void Warn(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Warn, () => message, null, args);
        public static void Error(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Error, () => message, null, args);
        public static void Error(this IMvxLog log, Exception exception, string message = "", params object[] args) => log.Log(MvxLogLevel.Error, () => message, exception, args);
        public static void ErrorException(this IMvxLog log, string message, Exception exception, params object[] args) => log.Log(MvxLogLevel.Error, () => message, exception, args);
        public static void Trace(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Trace, () => message, null, args);
    }
}
