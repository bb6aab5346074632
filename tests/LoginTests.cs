/*
 * Drives the login activity through password sign-in, the two-factor code step, code expiry,
 * fingerprint sign-in with stored credentials, and the links to password recovery and
 * registration. OpenLogin gives each test a new harness already on the login screen, and the test
 * disposes it with using. Error texts are the backend's answers shown in alerts.
 */
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Waits for the header icon before tapping it, then returns once LoginActivity shows. The
        /// caller owns the returned harness.
        /// </summary>
        static AppHarness OpenLogin()
        {
            var app = new AppHarness();
            app.Until("header_player_icon");
            app.RunUntil("tap header_player_icon", "activity: LoginActivity");
            return app;
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessageThenTheRightOneSignsIn()
        {
            using var app = OpenLogin();
            // No biometric login method is set yet, so the fingerprint button is absent.
            Assert.DoesNotContain("btnFingerprint", app.Run("screen"));
            app.Run("type editUsername alice");
            app.Run("type editPassword wrong");
            Assert.Contains("alert_msg TextView \"Wrong user name or password.\"", app.RunUntil("tap btnLogin", "alert_msg"));
            app.Run("tap alert_ok");

            app.Run("type editPassword alice-pass1");
            // The IME action on the password field submits the login the same way the login button
            // does.
            var screen = app.RunUntil("ime editPassword", "activity: MainContainerActivity");

            Assert.True(AppSession.IsAuthenticated);
            Assert.Contains("label TextView \"My account\"", app.Until("My account"));
        }

        [Fact]
        public void EmptyFieldsShowWhatTheServerAnswers()
        {
            using var app = OpenLogin();

            // With both fields empty the login still goes to the backend, and its message is
            // shown.
            Assert.Contains("Enter your user name and password.", app.RunUntil("tap btnLogin", "alert_msg"));
            Assert.False(AppSession.IsAuthenticated);
        }

        [Fact]
        public void TwoFactorCodeStep()
        {
            using var app = OpenLogin();
            app.Run("type editUsername bob");
            app.Run("type editPassword bob-pass2");
            // This user needs a second factor, so login moves to the code layout with a resend
            // countdown. A wrong code shows an error, resending replaces LastCode, and the newest
            // code signs in as secure id 10002.
            Assert.Contains("Resend code after", app.RunUntil("tap btnLogin", "secondFactorLayout"));

            app.Run("type loginTwoFactorCode 000000");
            Assert.Contains("The code is not right", app.RunUntil("tap btnSendCode", "alert_msg"));
            app.Run("tap alert_ok");
            var firstCode = app.Backend.LastCode;
            Assert.Contains("A new code was sent", app.RunUntil("tap resendTwoFactorCode", "alert_msg"));
            Assert.NotEqual(firstCode, app.Backend.LastCode);
            app.Run("tap alert_ok");

            app.Run("type loginTwoFactorCode " + app.Backend.LastCode);
            app.RunUntil("tap btnSendCode", "activity: MainContainerActivity");
            Assert.True(AppSession.IsAuthenticated);
            Assert.Equal("10002", AppSession.SecureId);
        }

        [Fact]
        public void ExpiredCodeGoesBackToTheLoginLayout()
        {
            using var app = OpenLogin();
            // A one-second code lifetime and a 1200 ms wait put the code past expiry before it is
            // sent. The app then returns to the login layout with the expiry message.
            app.Backend.CodeLifetimeSecs = 1;
            app.Run("type editUsername bob");
            app.Run("type editPassword bob-pass2");
            app.RunUntil("tap btnLogin", "secondFactorLayout");
            app.Run("wait 1200");

            app.Run("type loginTwoFactorCode " + app.Backend.LastCode);
            var screen = app.RunUntil("tap btnSendCode", "The code has expired");

            Assert.Contains("loginLayout LinearLayout", screen);
            Assert.DoesNotContain("secondFactorLayout", screen);
        }

        [Fact]
        public void FingerprintSignsInWithTheStoredCredentials()
        {
            using var app = new AppHarness();
            app.Until("header_player_icon");
            AppSession.SaveCredentialsSecure("alice", "alice-pass1");
            AppSession.Data.LoginMethod = LoginMethod.Biometriclogin;
            // With the sensor reported unavailable, the fingerprint button still appears next to
            // the password field. A failed scan leaves the password form and no session, and a
            // successful one signs in with the stored credentials as secure id 10001.
            Plugin.Fingerprint.DeviceFingerprint.Available = false;
            var noSensor = app.RunUntil("tap header_player_icon", "btnFingerprint");
            Plugin.Fingerprint.DeviceFingerprint.Available = true;
            Assert.Contains("editPassword EditText", noSensor);
            app.RunUntil("tap btnFingerprint", "imgFingerPrintSignIn");

            var failed = app.Run("finger fail") + app.Run("screen");
            Assert.Contains("editPassword EditText", failed);
            Assert.False(AppSession.IsAuthenticated);

            app.Run("tap btnFingerprint");
            app.Run("finger ok");
            app.Until("activity: MainContainerActivity");
            Assert.True(AppSession.IsAuthenticated);
            Assert.Equal("10001", AppSession.SecureId);
        }

        [Fact]
        public void ForgottenPasswordAndRegistrationOpenInTheMainScreen()
        {
            using var app = OpenLogin();
            // Both links load their page in the main screen's web view, so login is opened again
            // from the header before the second link.
            Assert.Contains("url=" + app.Backend.BaseUrl + "account/recover-password", app.RunUntil("tap loginForgotten", "recover-password"));

            app.RunUntil("tap header_player_icon", "activity: LoginActivity");
            Assert.Contains("url=" + app.Backend.BaseUrl + "registration", app.RunUntil("tap loginRegistrationLink", "registration"));
        }
    }
}
