/*
 * Pushes Firebase messages through the harness and checks what follows. It expects a notification
 * built from subject and body, a PushDelivered report with the signed-in secure id, and the
 * message URL loaded when the notification is opened together with a PushRead report. A marketing
 * message is dropped without consent, and a delivery report is queued while the messenger is down
 * and sent on a later start.
 */
using System.Linq;
using Android.App;
using BrariFen.Mobile.Client.Core.Data;
using Firebase.Messaging;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class PushTests
    {
        /// <summary>
        /// {0} is the base URL, {1} the request id, {2} the message type and {3} the page path.
        /// Push fills them with Replace because string.Format would treat the JSON braces as format
        /// items.
        /// </summary>
        const string Message = "{\"Subject\":\"Casino night\",\"Body\":\"Tonight only\",\"MessageUrl\":\"{0}{3}\",\"MessengerRequestId\":\"{1}\",\"MessageType\":\"{2}\"}";

        static string Push(AppHarness app, string requestId, string type = "info", string page = "casino") =>
            app.Run("push " + Message.Replace("{0}", app.Backend.BaseUrl).Replace("{1}", requestId).Replace("{2}", type).Replace("{3}", page));

        [Fact]
        public void MessageIsShownReportedAndOpened()
        {
            using var app = AppHarness.SignedIn();
            // Signing in subscribes the topic named "player-" followed by the secure id.
            Assert.Contains("player-10001", FirebaseMessaging.Topics);

            // The newer of two notifications opens its own message.
            Push(app, "req-6", page: "sport");
            Push(app, "req-7");

            // The last notification is the newer push, and its text joins subject and body with "
            // - ". Opening it loads casino, not the sport page of the earlier push.
            var shown = NotificationManager.Notifications.Last();
            Assert.Equal("Casino night - Tonight only", shown.Notification.ToString());
            Assert.True(AppHarness.WaitFor(() => app.Backend.Deliveries.Any(d => d.RequestId == "req-7")));
            Assert.Equal("10001", app.Backend.Deliveries.Single(d => d.RequestId == "req-7").SecureId);
            Assert.Contains("url=" + app.Backend.BaseUrl + "casino", app.RunUntil("opennotification " + shown.Id, "casino"));
            Assert.True(AppHarness.WaitFor(() => app.Backend.Deliveries.Any(d => d.RequestId == "req-7" && d.Kind == "PushRead")));
        }

        [Fact]
        public void MarketingWithoutConsentShowsNothing()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");
            var before = NotificationManager.Notifications.Count;

            // The session is not signed in here, and the marketing message neither adds a
            // notification nor sends a delivery report.
            Push(app, "req-8", "marketing");

            Assert.Equal(before, NotificationManager.Notifications.Count);
            Assert.Empty(app.Backend.Deliveries);
        }

        [Fact]
        public void DeliveryIsQueuedWhileTheMessengerIsDownAndSentAtTheNextStart()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");
            app.Backend.MessengerDown = true;

            Push(app, "req-9");

            Assert.True(AppHarness.WaitFor(() => app.Resolve<IMessengerDatabase>().GetRequestsAsync().Result.Any(r => r.RequestId == "req-9")));
            Assert.Empty(app.Backend.Deliveries);

            // The first restart keeps the one queued request because the messenger is still down.
            // After the second restart, with the messenger up, the request is reported as
            // PushDelivered and the queue empties.
            app.Run("restart");
            app.Until("url=" + app.Backend.BaseUrl + "hub");
            app.Run("wait 1000");
            Assert.Single(app.Resolve<IMessengerDatabase>().GetRequestsAsync().Result);

            app.Backend.MessengerDown = false;
            app.Run("restart");
            Assert.True(AppHarness.WaitFor(() => app.Backend.Deliveries.Any(d => d.RequestId == "req-9" && d.Kind == "PushDelivered")));
            Assert.True(AppHarness.WaitFor(() => app.Resolve<IMessengerDatabase>().GetRequestsAsync().Result.Count == 0));
        }
    }
}
