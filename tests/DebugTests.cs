/*
 * Opens the diagnostics screen from the signed-out drawer and waits for the "Online" result. It
 * checks that each check name is followed by its result, namely the backend base URL, a False
 * signed-in flag and a network row, and that debugBack returns to the main container activity.
 */
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class DebugTests
    {
        [Fact]
        public void DiagnosticsListsTheChecks()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");
            app.RunUntil("tap toolbar_menu", "nav_expandableListView");

            var screen = app.RunUntil("tap Diagnostics", "\"Online\"");

            Assert.Contains("activity: DebugActivity", screen);
            Assert.Contains("debugDebugInfo TextView \"BaseUrl\"\n  debugResultInfo TextView \"" + app.Backend.BaseUrl + "\"", screen);
            Assert.Contains("debugDebugInfo TextView \"Signed in\"\n  debugResultInfo TextView \"False\"", screen);
            Assert.Contains("debugDebugInfo TextView \"Network\"", screen);
            Assert.Contains("activity: MainContainerActivity", app.Run("tap debugBack") + app.Run("screen"));
        }
    }
}
