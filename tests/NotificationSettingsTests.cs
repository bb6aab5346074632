/*
 * Covers the notification settings screens. Switching an item subscribes or unsubscribes its
 * Firebase topic and records it in the profile of secure id 10001. A stored value that is not
 * valid JSON still lets the page query and the screen list categories. The per-item page answers
 * the same settings events under its own event prefix.
 */
using BrariFen.Mobile.Client.Core.Service;
using Cheesebaron.MvxPlugins.Settings;
using Firebase.Messaging;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class NotificationSettingsTests
    {
        /// <summary>
        /// Signs in without answering the notification prompt, then taps its OK to reach
        /// SettingsActivity. The caller owns the returned harness.
        /// </summary>
        static AppHarness SettingsScreen()
        {
            var app = AppHarness.SignedIn(answerPrompt: false);
            app.RunUntil("tap alert_ok", "activity: SettingsActivity");
            return app;
        }

        [Fact]
        public void SwitchingAnItemSubscribesItsTopic()
        {
            using var app = SettingsScreen();
            // Choosing the settings is not also "next time".
            Assert.False(AppSession.SubscribeLater);

            // The Results category lists "My wins" and does not show a "System" category.
            var screen = app.Run("tap Results") + app.Run("screen");
            Assert.Contains("settings_item_title TextView \"My wins\"", screen);
            Assert.DoesNotContain("\"System\"", screen);

            // The switch shows checked, the "wins" topic is subscribed and the profile has a
            // "wins" entry. Tapping again removes the topic.
            Assert.Contains("settings_item_switch Switch [x]", app.Run("tap settings_item_switch") + app.Run("screen"));
            Assert.Contains("wins", FirebaseMessaging.Topics);
            Assert.Contains(app.Resolve<IUserProfileService>().GetAll("10001"), s => s.Topic == "wins");

            app.Run("tap settings_item_switch");
            Assert.DoesNotContain("wins", FirebaseMessaging.Topics);
        }

        [Fact]
        public void UnreadableStoredProfileStillListsAndAnswers()
        {
            using var app = AppHarness.SignedIn();
            // Overwrites the value stored under "_10001_" with invalid JSON. The page still gets
            // its getNotificationsResponse, and the settings screen still lists Results.
            app.Resolve<ISettings>().AddOrUpdateValue("_10001_", "{broken");

            Assert.Contains("getNotificationsResponse', p);", app.Run("js getNotifications {\"ctx\":\"c1\",\"key1\":\"sport\"}"));
            app.RunUntil("tap header_player_icon", "user_nav_view");
            app.RunUntil("tap Notification settings", "activity: SettingsActivity");
            Assert.Contains("\"Results\"", app.Until("Results"));
        }

        [Fact]
        public void ItemPageAnswersTheSettingsEvents()
        {
            using var app = SettingsScreen();
            app.Run("tap Results");

            // Tapping an item opens LocalSettingsActivity on its page. Events there answer with
            // the easitmapp prefix instead of the main page's, and selecting still subscribes the
            // topic.
            Assert.Contains("url=" + app.Backend.BaseUrl + "settings/notifications/wins", app.RunUntil("tap My wins", "LocalSettingsActivity"));

            Assert.Contains("easitmapp.xamarin.setNotificationResponse', {\"detail\":{\"ctx\":\"s1\"", app.Run("js setNotifications {\"ctx\":\"s1\",\"key1\":\"res\",\"tagValue\":\"draws\",\"selected\":true}"));
            Assert.Contains("easitmapp.xamarin.getNotificationsResponse', p);", app.Run("js getNotifications {\"ctx\":\"s2\",\"key1\":\"res\"}"));
            Assert.Contains("draws", FirebaseMessaging.Topics);
        }
    }
}
