// Stand-ins for plugins that are not served here: the settings plugin (values kept in a JSON
// file named by SettingsFileName), secure storage (a file of its own) and the device part of
// Xamarin.Essentials (the served package throws on this runtime). Files live in the app's
// local data folder, so they outlast a restart of the app process.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Cheesebaron.MvxPlugins.Settings
{
    public interface ISettings
    {
        T GetValue<T>(string key, T defaultValue = default, bool roaming = false);
        bool AddOrUpdateValue<T>(string key, T value = default, bool roaming = false);
        bool DeleteValue(string key, bool roaming = false);
        bool Contains(string key, bool roaming = false);
        bool ClearAllValues(bool roaming = false);
    }

    public class DroidCheeseSettingsConfiguration : MvvmCross.Plugin.IMvxPluginConfiguration
    {
        public string SettingsFileName { get; set; }
    }

    /// <summary>The plugin's loader: registers ISettings kept in the configured file.</summary>
    public class Plugin
    {
        public void Load(MvvmCross.Plugin.IMvxPluginConfiguration configuration)
        {
            var name = (configuration as DroidCheeseSettingsConfiguration)?.SettingsFileName ?? "Settings";
            MvvmCross.Mvx.IoCProvider.RegisterSingleton<ISettings>(new FileSettings(name));
        }
    }

    public class FileSettings : ISettings
    {
        readonly string _fileName;
        readonly object _lock = new object();

        public FileSettings(string fileName)
        {
            _fileName = fileName;
        }

        // Looked up on each use: the app's data folder of the install that runs now.
        string _path => AppFiles.PathOf(_fileName + ".json");

        Dictionary<string, string> Read() => File.Exists(_path)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();

        public T GetValue<T>(string key, T defaultValue = default, bool roaming = false)
        {
            lock (_lock)
                return Read().TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : defaultValue;
        }

        public bool AddOrUpdateValue<T>(string key, T value = default, bool roaming = false)
        {
            lock (_lock)
            {
                var values = Read();
                values[key] = JsonConvert.SerializeObject(value);
                File.WriteAllText(_path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        public bool DeleteValue(string key, bool roaming = false)
        {
            lock (_lock)
            {
                var values = Read();
                var removed = values.Remove(key);
                File.WriteAllText(_path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return removed;
            }
        }

        public bool Contains(string key, bool roaming = false)
        {
            lock (_lock) return Read().ContainsKey(key);
        }

        public bool ClearAllValues(bool roaming = false)
        {
            lock (_lock) File.Delete(_path);
            return true;
        }
    }

    public static class AppFiles
    {
        /// <summary>The app's private files folder: the local application data folder.</summary>
        public static string PathOf(string fileName)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }
    }
}

namespace Plugin.SecureStorage
{
    public interface ISecureStorage
    {
        string GetValue(string key, string defaultValue = null);
        bool SetValue(string key, string value);
        bool DeleteKey(string key);
        bool HasKey(string key);
    }

    public static class CrossSecureStorage
    {
        static readonly Lazy<ISecureStorage> _current = new Lazy<ISecureStorage>(() => new FileSecureStorage());
        public static ISecureStorage Current => _current.Value;
    }

    /// <summary>Keeps the values in a file of the app's own; a device would keep them in its key store.</summary>
    public class FileSecureStorage : ISecureStorage
    {
        readonly Cheesebaron.MvxPlugins.Settings.FileSettings _store = new Cheesebaron.MvxPlugins.Settings.FileSettings("SecureStorage");
        public string GetValue(string key, string defaultValue = null) => _store.GetValue(key, defaultValue);
        public bool SetValue(string key, string value) => _store.AddOrUpdateValue(key, value);
        public bool DeleteKey(string key) => _store.DeleteValue(key);
        public bool HasKey(string key) => _store.Contains(key);
    }
}

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>The device stand-in has a network unless a run switches it off.</summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public struct DevicePlatform
    {
        readonly string _name;
        DevicePlatform(string name) { _name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => _name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string VersionString => "13";
        public static string Manufacturer => "Host";
        public static string Model => "AndroidHost";
    }
}
