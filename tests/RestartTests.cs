/*
 * Checks login state across restarts and over time. Permanent login keeps the same player signed
 * in after a restart, and require-login signs out on restart and drops the token. A user whose
 * login time runs out gets an "Automatic logout" alert, and its OK signs that user out. Each test
 * signs in a chosen test user.
 */
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class RestartTests
    {
        [Fact]
        public void GuardPromptsToSignOutWhenTheLoginTimeIsOver()
        {
            using var app = AppHarness.SignedIn("carol", "carol-pass3");

            // The login time of this user ends within the 20-second wait, so the alert appears
            // with no action from the test.
            Assert.Contains("alert_msg TextView \"Automatic logout\"", app.Until("Automatic logout", 20000));
            app.RunUntil("tap alert_ok", "Register");

            Assert.False(AppSession.IsAuthenticated);
        }

        [Fact]
        public void PermanentLoginOutlastsARestart()
        {
            using var app = AppHarness.SignedIn("alice", "alice-pass1");

            var screen = app.Run("restart") + app.Until("My account");

            Assert.Contains("label TextView \"My account\"", screen);
            Assert.True(AppSession.IsAuthenticated);
            Assert.Equal("10001", AppSession.SecureId);
        }

        [Fact]
        public void RequireLoginSignsOutOnRestart()
        {
            using var app = AppHarness.SignedIn("alice", "alice-pass1");
            // The login method is changed through the app service before the restart, so the
            // restart sees require-login.
            app.Resolve<IManageAppService>().SetLoginMethod(LoginMethod.Requirelogin);

            var screen = app.Run("restart") + app.Until("Register");

            Assert.Contains("label TextView \"Sign in\"", screen);
            Assert.False(AppSession.IsAuthenticated);
            Assert.Null(AppSession.Data.Token);
        }
    }
}
