using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.Content.PM;
using AndroidHost;
using Backend;
using BrariFen.Mobile.Client.Droid;
using MvvmCross;

namespace BrariFen.Mobile.Client.Tests
{
    /// <summary>
    /// The backend replacement on a free port, and the app started by the host with the shipped
    /// manifest pointed at it; the app's files live in a folder of the test's own.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        public AppHarness(bool start = true)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "brarifen-tests", Guid.NewGuid().ToString("N")));
            Backend = new BackendServer(null, 0) { Log = null };
            Backend.Start();
            var manifest = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brarifen-tests")).FullName, Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(manifest, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Replace("http://localhost:5080/", Backend.BaseUrl));
            PackageManager.ManifestPath = manifest;
            Host = new Host(typeof(MainApplication).Assembly);
            if (start)
                Host.Start();
        }

        /// <summary>Started and signed in on the login screen; the subscribe prompt that follows
        /// is answered "next time" unless the caller answers it.</summary>
        public static AppHarness SignedIn(string user = "alice", string password = "alice-pass1", bool answerPrompt = true)
        {
            var app = new AppHarness();
            app.Until("header_player_icon");
            app.RunUntil("tap header_player_icon", "activity: LoginActivity");
            app.Run("type editUsername " + user);
            app.Run("type editPassword " + password);
            app.RunUntil("tap btnLogin", "alert_cancel");
            if (answerPrompt)
                app.Run("tap alert_cancel");
            return app;
        }

        public BackendServer Backend { get; }
        public Host Host { get; }

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        public string Run(string command) => Host.Run(command);

        /// <summary>Runs the command, then waits until the screen shows the text.</summary>
        public string RunUntil(string command, string shown, int timeoutMs = 10000)
        {
            Run(command);
            return Until(shown, timeoutMs);
        }

        public string Until(string shown, int timeoutMs = 10000)
        {
            var watch = Stopwatch.StartNew();
            string screen;
            while (!(screen = Run("screen")).Contains(shown) && watch.ElapsedMilliseconds < timeoutMs)
                Thread.Sleep(50);
            return screen;
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < timeoutMs)
                Thread.Sleep(50);
            return condition();
        }

        public void Dispose()
        {
            Host.Dispose();
            Backend.Dispose();
        }
    }
}
