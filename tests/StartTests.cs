/*
 * xUnit tests that start the app through AppHarness against a test backend and check the three
 * start outcomes: the hub page loaded in MainContainerActivity with session data taken from the
 * start result, an OfflineException when the backend is stopped, and an OutageException that
 * carries the status page URL when the backend answers but reports itself not running.
 */
using System.Linq;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Service;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheHubFromTheStartResult()
        {
            using var app = new AppHarness();

            // Until returns the screen dump once it contains the hub URL, so the assertions below
            // see the screen after the page has loaded.
            var screen = app.Until("url=" + app.Backend.BaseUrl + "hub");

            Assert.Contains("activity: MainContainerActivity", screen);
            Assert.Contains("hybridWebView HybridWebView url=" + app.Backend.BaseUrl + "hub", screen);
            Assert.True(AppSession.ApiStarted);
            Assert.Equal(app.Backend.BaseUrl + "account/recover-password", AppSession.Data.Urls.RecoverPassword);
            Assert.Contains(AppSession.Data.MenuDefinition, m => m.Action == "app://signin");
        }

        [Fact]
        public async Task StoppedBackendIsOffline()
        {
            using var app = new AppHarness();
            app.Backend.Stop();

            await Assert.ThrowsAsync<OfflineException>(() => app.Resolve<IManageAppService>().AppStart());
        }

        [Fact]
        public async Task OutageIsReportedWithItsPageAfterTheRetries()
        {
            using var app = new AppHarness();
            // The backend keeps answering here, only flagged as not running, which gives an outage
            // rather than the offline case.
            app.Backend.Running = false;

            var outage = await Assert.ThrowsAsync<OutageException>(() => app.Resolve<IManageAppService>().AppStart());

            Assert.Equal(app.Backend.BaseUrl + "status", outage.Url);
        }
    }
}
