/*
 * Checks how the app reacts to an unreachable backend. A start with no server shows the offline
 * layout, and the app leaves it for the hub page once the server returns, either by itself or
 * through the reload button. A page that fails to load later also brings up the offline layout,
 * and a backend reporting it is not running leads to the status page. Harnesses built with start
 * false let a test set up the backend before the host starts.
 */
using BrariFen.Mobile.Client.Core.Service;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void OfflineStartComesBackByItselfWhenTheServerIsUp()
        {
            using var app = new AppHarness(start: false);
            app.Backend.Stop();
            app.Host.Start();
            Assert.Contains("offline_message TextView \"No data connection was found", app.Until("offlineLayout"));

            app.Backend.Start();

            // The 15-second wait gives the app time to notice by itself that the server is back,
            // without any tap.
            var screen = app.Until("url=" + app.Backend.BaseUrl + "hub", 15000);
            Assert.Contains("webViewLayout", screen);
            Assert.DoesNotContain("offlineLayout", screen);
        }

        [Fact]
        public void ReloadButtonBringsThePageBack()
        {
            using var app = new AppHarness(start: false);
            app.Backend.Stop();
            app.Host.Start();
            app.Until("offlineLayout");
            app.Backend.Start();

            Assert.Contains("url=" + app.Backend.BaseUrl + "hub", app.RunUntil("tap reload", "webViewLayout"));
        }

        [Fact]
        public void PageThatFailsToLoadShowsTheOfflineLayout()
        {
            using var app = new AppHarness();
            app.Until("url=" + app.Backend.BaseUrl + "hub");
            app.Run("tap toolbar_menu");
            app.Backend.Stop();

            // The backend is stopped only after the hub page has loaded, so it is the Casino page
            // load that fails.
            app.Run("tap Casino");

            Assert.Contains("offlineLayout", app.Until("offlineLayout"));
        }

        [Fact]
        public void OutageShowsTheOutagePage()
        {
            using var app = new AppHarness(start: false);
            app.Backend.Running = false;
            app.Host.Start();

            Assert.Contains("url=" + app.Backend.BaseUrl + "status", app.Until("status", 20000));
        }
    }
}
