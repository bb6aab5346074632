/*
 * Exercises the bridge between the embedded web page and native code. It covers page script calls
 * such as setPlayerData and setNotifications, links routed to Android intents, the PDF viewer or
 * the web view, and cookies copied both ways between the WebView CookieManager and the REST
 * client's cookie container. It also covers soft keyboard changes sent to the page as DOM events
 * and the full-screen video layout across a rotation. Each test builds its own harness and reads
 * results from command output or screen dumps.
 */
using System;
using Android.Webkit;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Droid.Platform;
using Firebase.Messaging;
using RestSharp;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class BridgeTests
    {
        [Fact]
        public void PageSignInIsTakenOver()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");
            // Loading the sign-in URL in the page and then reporting player data from script
            // authenticates the native session. It sets the secure id and sign-on time and shows
            // the primary balance with two decimals, so 99.5 becomes "99.50 CZK".
            app.Run("link " + app.Backend.BaseUrl + "account/signin?username=alice&password=alice-pass1");

            app.Run("js setPlayerData {\"playerData\":{\"secureId\":\"10001\",\"nickname\":\"Alice\",\"loggedTimeSec\":60,\"primaryAccount\":{\"title\":\"Main\",\"value\":99.5,\"currency\":\"CZK\"}}}");

            Assert.Contains("label TextView \"99.50 CZK\"", app.Until("99.50 CZK"));
            Assert.True(AppSession.IsAuthenticated);
            Assert.Equal("10001", AppSession.SecureId);
            Assert.NotNull(AppSession.Data.SignOnTime);
        }

        [Fact]
        public void AnotherPlayerReportedWhileTheServerIsDownShowsTheOfflineLayout()
        {
            using var app = AppHarness.SignedIn();
            // With the backend stopped, player data naming a secure id other than the signed-in
            // one leads to the offline layout rather than the "Ooops" error alert.
            app.Backend.Stop();

            app.Run("js setPlayerData {\"playerData\":{\"secureId\":\"10002\",\"nickname\":\"Bob\"}}");

            var screen = app.Until("offlineLayout");
            Assert.Contains("offlineLayout", screen);
            Assert.DoesNotContain("Ooops", screen);
        }

        [Fact]
        public void CookiesPassBetweenThePageAndTheHttpClient()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");
            var helper = new CookieHelper();
            Assert.Equal("example.com", helper.GetDomain("https://www.example.com:8443/hub"));

            CookieManager.Instance.SetCookie(app.Backend.BaseUrl, "ProbeId=YWJj==");
            // Sync2Http copies the named cookie from the WebView store into the REST client's
            // container. The value's trailing "=" characters survive the copy.
            helper.Sync2Http(app.Backend.BaseUrl, "ProbeId");
            Assert.Equal("YWJj==", app.Resolve<IRestClientFactory>().GetCookieContainer().GetCookies(new Uri(app.Backend.BaseUrl))["ProbeId"]?.Value);

            var response = new RestResponse { ResponseUri = new Uri(app.Backend.BaseUrl) };
            response.Headers.Add(new Parameter("Set-Cookie", "Seen=1; Expires=Wed, 21 Oct 2037 07:28:00 GMT; Path=/", ParameterType.HttpHeader));
            // The call filter copies the response's Set-Cookie header into the WebView store. The
            // missing "GMT" shows the Expires attribute is not part of the stored cookie string.
            new CopyCookieCallFilter().AfterRequest(response, null).Wait();
            Assert.Contains("Seen=1", CookieManager.Instance.GetCookie(app.Backend.BaseUrl));
            Assert.DoesNotContain("GMT", CookieManager.Instance.GetCookie(app.Backend.BaseUrl));
        }

        [Fact]
        public void RotationKeepsTheScreenAndRefitsTheFullScreenVideo()
        {
            using var app = AppHarness.SignedIn();
            var session = AppSession.Data;
            app.RunUntil("tap toolbar_menu", "nav_expandableListView");
            // Full-screen video reports portrait with one system UI flag value. After rotation it
            // reports landscape with another, the drawer and its "My account" label are still
            // there, and AppSession.Data is the same instance.
            Assert.Contains("full screen, Portrait, system ui 0x500", app.Run("fullscreen") + app.Run("screen"));

            var rotated = app.Run("rotate") + app.Run("screen");

            Assert.Contains("full screen, Landscape, system ui 0xf06", rotated);
            Assert.Contains("nav_expandableListView", rotated);
            Assert.Contains("label TextView \"My account\"", rotated);
            Assert.Same(session, AppSession.Data);
            Assert.DoesNotContain("full screen", app.Run("exitfullscreen") + app.Run("screen"));
        }

        [Fact]
        public void SoftKeyboardEventsReachThePage()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");

            // Keyboard height changes reach the page as softKeyboardShown with the height in the
            // event detail, and a height of 0 is sent as softKeyboardHidden.
            Assert.Contains("softKeyboardShown', { detail: { height:700 } }", app.Run("keyboard 700"));
            Assert.Contains("softKeyboardHidden', { detail: { height:0 } }", app.Run("keyboard 0"));
        }

        [Fact]
        public void NotificationSubscriptionsAnswerThePage()
        {
            using var app = AppHarness.SignedIn();

            // Selecting a tag subscribes it as a Firebase topic, and the reply event carries the
            // request's ctx back so the page can match it. getNotifications for the same key1
            // returns the stored tag and data, and selected false unsubscribes.
            var set = app.Run("js setNotifications {\"ctx\":\"c7\",\"key1\":\"sport\",\"tagValue\":\"wins-10001\",\"selected\":true,\"data\":\"x\"}");
            Assert.Contains("nortaria.xamarin.setNotificationResponse', {\"detail\":{\"ctx\":\"c7\"", set);
            Assert.Contains("wins-10001", FirebaseMessaging.Topics);

            var get = app.Run("js getNotifications {\"ctx\":\"c8\",\"key1\":\"sport\"}");
            Assert.Contains("{\"detail\":{\"ctx\":\"c8\",\"returnValue\":{\"values\":[{\"tagValue\":\"wins-10001\",\"data\":\"x\"}]}}}", get);

            app.Run("js setNotifications {\"ctx\":\"c9\",\"key1\":\"sport\",\"tagValue\":\"wins-10001\",\"selected\":false}");
            Assert.DoesNotContain("wins-10001", FirebaseMessaging.Topics);
        }

        [Fact]
        public void LinksGoWhereTheyBelong()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");

            // External hosts get a VIEW intent and tel: gets DIAL. mailto: puts the address in
            // EXTRA_EMAIL, and sms: becomes smsto: without its query. A backend PDF loads through
            // pdfviewer with its URL escaped, and other backend pages load in the web view as they
            // are.
            Assert.Contains("act=android.intent.action.VIEW dat=https://external.example/page", app.Run("link https://external.example/page"));
            Assert.Contains("act=android.intent.action.DIAL dat=tel:+420123", app.Run("link tel:+420123"));
            Assert.Contains("android.intent.extra.EMAIL=john@example.com", app.Run("link mailto:john@example.com"));
            Assert.Contains("dat=smsto:123", app.Run("link sms:123?body=hi"));
            Assert.Contains("url=" + app.Backend.BaseUrl + "pdfviewer?url=" + Uri.EscapeDataString(app.Backend.BaseUrl + "docs/terms.pdf"), app.Run("link " + app.Backend.BaseUrl + "docs/terms.pdf") + app.Run("screen"));
            Assert.Contains("url=" + app.Backend.BaseUrl + "casino", app.Run("link " + app.Backend.BaseUrl + "casino") + app.Run("screen"));
        }
    }
}
