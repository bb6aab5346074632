/*
 * Covers the navigation drawer and the user panel: which items show signed in or out, and where
 * items lead, namely web pages, dial and send intents, the login activity and the settings
 * activity. It also covers sign-out with the backend up or down, and how balances and the message
 * badge reach the toolbar and panel through page script calls. The shared Accounts JSON holds one
 * primary account and one account with a single bonus sub-account.
 */
using System.Linq;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Service;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class DrawerTests
    {
        /// <summary>
        /// The value 300.5 is expected on screen as "300.50". The sub-account title "Bonus money"
        /// is what tests wait for when the account list is expanded.
        /// </summary>
        const string Accounts = "{\"primaryAccount\":{\"title\":\"Main account\",\"value\":300.5,\"currency\":\"CZK\"},\"accounts\":[{\"account\":{\"title\":\"Main account\",\"value\":300.5,\"currency\":\"CZK\"},\"subAccounts\":[{\"title\":\"Bonus money\",\"value\":20,\"currency\":\"CZK\"}]}]}";

        [Fact]
        public void MenuDrawerSignedOut()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");
            var menu = app.RunUntil("tap toolbar_menu", "nav_expandableListView");
            // Signed out, the drawer offers Sign in and no notification settings. Tapping Sports
            // expands it to reveal Football, which loads sport/football.
            Assert.Contains("\"Sign in\"", menu);
            Assert.DoesNotContain("\"Notification settings\"", menu);

            Assert.Contains("\"Football\"", app.Run("tap Sports") + app.Run("screen"));
            Assert.Contains("url=" + app.Backend.BaseUrl + "sport/football", app.RunUntil("tap Football", "sport/football"));

            app.Run("tap toolbar_menu");
            Assert.Contains("act=android.intent.action.DIAL dat=tel://800-123-456", app.Run("tap Call support"));
            app.Run("tap toolbar_menu");
            Assert.Contains("act=android.intent.action.SEND", app.Run("tap Write to support"));
            app.Run("tap toolbar_menu");
            Assert.Contains("social/facebook", app.RunUntil("tap imgFacebook", "social/facebook"));
            app.Run("tap toolbar_menu");
            // Long-tapping the version text shows the version in an alert, and the alert is
            // dismissed before the menu is opened for Sign in.
            Assert.Contains("alert_msg TextView \"1.0.0.1\"", app.RunUntil("longtap txt_version", "alert_msg"));
            app.Run("tap alert_ok");
            app.Run("tap toolbar_menu");
            app.RunUntil("tap Sign in", "activity: LoginActivity");
        }

        [Fact]
        public void SignOutFromTheUserPanel()
        {
            using var app = AppHarness.SignedIn();
            app.RunUntil("tap header_player_icon", "user_nav_view");

            // Sign-out clears authentication and the token and loads the hub page. "Register" is
            // what the test waits for as the sign of the signed-out screen.
            var screen = app.RunUntil("tap Sign out", "Register");

            Assert.False(AppSession.IsAuthenticated);
            Assert.Null(AppSession.Data.Token);
            Assert.Contains("url=" + app.Backend.BaseUrl + "hub", screen);
            Assert.Contains("\"Sign in\"", app.RunUntil("tap toolbar_menu", "nav_expandableListView"));
        }

        [Fact]
        public void PaymentOpensTheWithdrawPage()
        {
            using var app = AppHarness.SignedIn();
            app.RunUntil("tap toolbar_menu", "menu_payment");

            Assert.Contains("url=" + app.Backend.BaseUrl + "wallet/withdraw", app.RunUntil("tap menu_payment", "wallet/"));
        }

        [Fact]
        public void UserPanelMenuOpensSettings()
        {
            using var app = AppHarness.SignedIn();
            app.RunUntil("tap header_player_icon", "user_nav_view");

            Assert.Contains("activity: SettingsActivity", app.RunUntil("tap mainMenu_settings", "activity: SettingsActivity"));
        }

        [Fact]
        public void SignOutWithTheServerDownShowsTheError()
        {
            using var app = AppHarness.SignedIn();
            app.Backend.Stop();

            app.RunUntil("tap toolbar_menu", "nav_expandableListView");
            // With the backend stopped, sign-out from the drawer and from the user panel both show
            // the "Ooops" alert, and the session stays authenticated.
            Assert.Contains("alert_title TextView \"Ooops\"", app.RunUntil("tap Sign out", "alert_title"));
            app.Run("tap alert_ok");
            app.RunUntil("tap header_player_icon", "user_nav_view");
            Assert.Contains("alert_title TextView \"Ooops\"", app.RunUntil("tap Sign out", "alert_title"));
            Assert.True(AppSession.IsAuthenticated);
        }

        [Fact]
        public void UserPanelShowsTheAccounts()
        {
            using var app = AppHarness.SignedIn();
            app.Run("js setPlayerAccounts " + Accounts);
            app.RunUntil("tap header_player_icon", "user_nav_view");

            // Expanding the account list shows the balance with two decimals and the sub-account.
            // The eye icon clears IsAccountVisible and hides the sub-account, and a tap outside
            // closes the panel.
            var panel = app.RunUntil("tap imgDrawerArrow", "Bonus money");
            Assert.Contains("value_sm TextView \"300.50\"", panel);
            Assert.Contains("\"Wallet\"", panel);

            app.Run("tap imgEye");
            Assert.False(AppSession.IsAccountVisible);
            Assert.DoesNotContain("Bonus money", app.Run("screen"));

            Assert.DoesNotContain("user_nav_view", app.Run("tapoutside user_nav_view") + app.Run("screen"));
        }

        [Fact]
        public void ToolbarShowsBalanceAndMessages()
        {
            using var app = AppHarness.SignedIn();

            app.Run("js setPlayerAccounts " + Accounts);
            Assert.Contains("value_sm TextView \"300.50\"", app.Run("tap toolbar_menu") + app.Run("screen"));
            app.Run("back");
            // The count of 3 appears as the badge on the message icon, and tapping that icon calls
            // toggleNotification in the page.
            app.Run("js setNotificatios {\"notificationCount\":3,\"isNotificationAvailable\":true}");

            var screen = app.Until("badge TextView \"3\"");
            Assert.Contains("label TextView \"300.50 CZK\"", screen);
            Assert.Contains("header_message_icon BadgeToolbarButton", screen);
            Assert.Contains("nortaria.xamarin.toggleNotification", app.Run("tap header_message_icon"));
        }
    }
}
