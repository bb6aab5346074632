/*
 * Tests for the update flow: a helper raises the backend's reported version through its control
 * endpoint before the host starts, and the tests check download progress and the installer intent,
 * cancelling, re-asking for a mandatory update, and the package-replaced broadcast bringing the
 * hub back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class UpdateTests
    {
        /// <summary>The backend's version is newer than the app's 1.0.0; the start shows the update dialog.</summary>
        static AppHarness Outdated()
        {
            // The host is not started yet so the backend version can be changed first; the start
            // check would otherwise see the old version.
            var app = new AppHarness(start: false);
            // Blocks on the request, and a failed setup call fails the test here rather than later
            // as a missing dialog.
            new HttpClient().PostAsync(app.Backend.BaseUrl + "_backend/version?current=1.1.0", new StringContent("")).Result.EnsureSuccessStatusCode();
            app.Host.Start();
            Assert.Contains("alert_msg TextView \"Faster sign-in, new notification settings, fixes.\"", app.Until("alert_ok"));
            return app;
        }

        [Fact]
        public void UpdateDownloadsWithProgressAndOpensTheInstaller()
        {
            using var app = Outdated();
            app.Run("tap alert_ok");

            var progress = new List<int>();
            // Samples the progress bar on every poll until an intent has been started, building
            // the list of values the download passed through.
            AppHarness.WaitFor(() =>
            {
                var shown = Regex.Match(app.Run("screen"), @"download_progress ProgressBar progress=(\d+)");
                if (shown.Success)
                    progress.Add(int.Parse(shown.Groups[1].Value));
                return app.Host.StartedIntents.Count > 0;
            });

            // More than one distinct value shows the bar moved during the download instead of only
            // showing a final value.
            Assert.True(progress.Distinct().Count() > 1, "progress: " + string.Join(",", progress));
            // The samples equal their sorted order, so progress never went backwards.
            Assert.Equal(progress.OrderBy(p => p), progress);
            var intent = app.Host.StartedIntents.Single();
            Assert.Equal("android.intent.action.VIEW application/vnd.android.package-archive", intent.Action + " " + intent.Type);
            Assert.EndsWith("app-update.apk", intent.Data.Path);
            Assert.Equal(204800, new FileInfo(intent.Data.Path).Length);
            // Once the installer is opened, no dialog may remain on the screen.
            Assert.DoesNotContain("dialog:", app.Run("screen"));
        }

        [Fact]
        public void CancelStopsTheDownload()
        {
            using var app = Outdated();
            app.RunUntil("tap alert_ok", "download_cancel");

            app.Run("tap download_cancel");
            // Gives a download that was not really stopped time to finish and start an intent,
            // which the assertion below would then catch.
            app.Run("wait 2000");

            Assert.Empty(app.Host.StartedIntents);
            Assert.DoesNotContain("dialog:", app.Run("screen"));
        }

        [Fact]
        public void CancelledMandatoryUpdateAsksAgain()
        {
            using var app = new AppHarness(start: false);
            // Setting minimum as well makes the update mandatory, so a cancel must not end the
            // flow.
            new HttpClient().PostAsync(app.Backend.BaseUrl + "_backend/version?current=1.1.0&minimum=1.1.0", new StringContent("")).Result.EnsureSuccessStatusCode();
            app.Host.Start();
            app.RunUntil("screen", "msgBox_btnOK");
            app.RunUntil("tap msgBox_btnOK", "download_cancel");

            Assert.Contains("dialog: AlertMandatoryUpgrade", app.RunUntil("tap download_cancel", "msgBox_btnOK"));
        }

        [Fact]
        public void PackageReplacedBringsUpTheMainScreen()
        {
            using var app = new AppHarness(start: false);

            var screen = app.RunUntil("broadcast android.intent.action.MY_PACKAGE_REPLACED", "url=" + app.Backend.BaseUrl + "hub");

            Assert.Contains("activity: MainContainerActivity", screen);
            Assert.Contains("url=" + app.Backend.BaseUrl + "hub", screen);
        }

        [Fact]
        public void PackageReplacedAfterTheLastScreenLoadsThePageAgain()
        {
            using var app = new AppHarness();
            app.Until("url=" + app.Backend.BaseUrl + "hub");
            // Presses back until no activity remains, capped at ten presses so the loop cannot run
            // forever.
            for (int i = 0; i < 10 && !app.Run("screen").Contains("activity: (none)"); i++)
                app.Run("back");

            var screen = app.RunUntil("broadcast android.intent.action.MY_PACKAGE_REPLACED", "url=" + app.Backend.BaseUrl + "hub");

            Assert.Contains("url=" + app.Backend.BaseUrl + "hub", screen);
        }
    }
}
