/*
 * Drives the app through its settings screen to check two things: choosing a language stores it in
 * the session and switches the UI culture after the process exits, and turning biometric login on
 * or off first needs the account password. OpenSettings reaches the settings activity from the
 * toolbar menu. Credentials fills the password prompt that a login method change brings up and
 * returns the screen showing the resulting message, which the test then checks together with the
 * stored login method and user name.
 */
using System.Globalization;
using System.Linq;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class AppSettingsTests
    {
        /// <summary>
        /// Waits for the header icon before tapping the toolbar menu, then returns the settings
        /// screen dump once AppSettingsActivity is showing.
        /// </summary>
        static string OpenSettings(AppHarness app)
        {
            app.Until("header_player_icon");
            app.Run("tap toolbar_menu");
            return app.RunUntil("tap App settings", "activity: AppSettingsActivity");
        }

        /// <summary>
        /// Waits for the password field, types a fixed user name and the given password, taps
        /// alert_canceled and returns the screen once alert_msg appears. The verification result is
        /// read from that message.
        /// </summary>
        static string Credentials(AppHarness app, string password)
        {
            app.Until("alert_edit_password");
            app.Run("type alert_edit_username alice");
            app.Run("type alert_edit_password " + password);
            return app.RunUntil("tap alert_canceled", "alert_msg");
        }

        [Fact]
        public void ChoosingALanguageSavesItAndRestartsTheApp()
        {
            using var app = new AppHarness();
            var screen = OpenSettings(app);
            Assert.Contains("AppCompatRadioButton \"English\" [x]", screen);
            Assert.Contains("AppCompatRadioButton \"Čeština\" [ ]", screen);

            // Picking a language ends the process with exit code 0. Waiting for the header again
            // shows the app came back up before the stored language and the culture are checked.
            Assert.Contains("process exited: 0", app.Run("tap Čeština"));

            app.Until("header_player_icon");
            Assert.Equal("cs-CZ", AppSession.Data.Language);
            // The culture is read through the host loop's Invoke because CurrentUICulture belongs
            // to each thread, so reading it on the test thread would not show what the app's loop
            // uses.
            Assert.Equal("cs-CZ", app.Host.Loop.Invoke(() => CultureInfo.CurrentUICulture.Name));
        }

        [Fact]
        public void FingerprintLoginIsCheckedStoredAndAudited()
        {
            using var app = AppHarness.SignedIn();
            OpenSettings(app);

            app.Run("tap Biometric login");
            app.Run("finger ok");
            // A wrong password leaves the method at permanent login and stores no user name. The
            // alert is dismissed before the second attempt.
            Assert.Contains("Biometric login turning on is required authorization.", Credentials(app, "wrong"));
            Assert.Equal(LoginMethod.Permanentlogin, AppSession.Data.LoginMethod);
            Assert.Null(AppSession.GetUserNameSecure());
            app.Run("tap alert_ok");

            app.Run("tap Biometric login");
            app.Run("finger ok");
            // The right password switches the method to biometric and stores the user name
            // securely. The EnableBiometrics audit reaches the backend later, so WaitFor polls for
            // it.
            Assert.Contains("Tap to login.", Credentials(app, "alice-pass1"));
            Assert.Equal(LoginMethod.Biometriclogin, AppSession.Data.LoginMethod);
            Assert.Equal("alice", AppSession.GetUserNameSecure());
            Assert.True(AppHarness.WaitFor(() => app.Backend.Audits.Any(a => a.Code == "EnableBiometrics")));
            app.Run("tap alert_ok");

            // Leaving fingerprint login asks for the password first (app-verifyloginmethod).
            app.Run("tap Permanent Login");
            // Switching back to permanent login clears the stored user name and records a
            // DisableBiometrics audit.
            Assert.Contains("Permanent login will be automatically on application start.", Credentials(app, "alice-pass1"));
            Assert.Equal(LoginMethod.Permanentlogin, AppSession.Data.LoginMethod);
            Assert.Null(AppSession.GetUserNameSecure());
            Assert.True(AppHarness.WaitFor(() => app.Backend.Audits.Any(a => a.Code == "DisableBiometrics")));
        }
    }
}
