/*
 * Tests AppSession persistence directly, without the app harness. Save writes the session through
 * FileSettings, and Load reads it back given a fallback language and the available-language map.
 * The constructor gives each test its own data folder and a new session object, because
 * AppSession.Data is static and would otherwise carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using Cheesebaron.MvxPlugins.Settings;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class SessionTests
    {
        public SessionTests()
        {
            // xUnit creates a new class instance for each test, so this runs before every test.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "brarifen-tests", Guid.NewGuid().ToString("N")));
            AppSession.Data = new AppSessionData();
        }

        /// <summary>
        /// Builds a new map on each call, keyed by culture name with two entries.
        /// </summary>
        static Dictionary<string, CultureInfo> Languages() => new Dictionary<string, CultureInfo> { ["cs-CZ"] = new CultureInfo("cs-CZ"), ["en-US"] = new CultureInfo("en-US") };

        [Fact]
        public void SessionSavedIsLoadedAgainAfterRestart()
        {
            AppSession.Data.Token = "token-1";
            AppSession.Data.SecureId = "S-1";
            AppSession.Data.LoginMethod = LoginMethod.Biometriclogin;
            AppSession.Data.Language = "en-US";
            AppSession.Save(new FileSettings("APPSession"));

            AppSession.Data = new AppSessionData();
            // Data is cleared before Load, so these values must come from storage. The saved en-US
            // wins over the cs-CZ fallback, IsRestored is set and both languages are attached.
            AppSession.Load(new FileSettings("APPSession"), "cs-CZ", Languages());

            Assert.True(AppSession.IsRestored);
            Assert.Equal("token-1", AppSession.Data.Token);
            Assert.Equal("S-1", AppSession.SecureId);
            Assert.Equal(LoginMethod.Biometriclogin, AppSession.Data.LoginMethod);
            Assert.Equal("en-US", AppSession.Data.Language);
            Assert.Equal(2, AppSession.Data.AvailableLanguages.Count);
        }

        [Fact]
        public void NothingStoredGivesDefaultLanguages()
        {
            // With nothing stored, Language takes the cs-CZ fallback, the map's keys become the
            // available languages and no token is restored.
            AppSession.Load(new FileSettings("APPSession"), "cs-CZ", Languages());

            Assert.Equal("cs-CZ", AppSession.Data.Language);
            Assert.Equal(new[] { "cs-CZ", "en-US" }, AppSession.Data.AvailableLanguages.Keys);
            Assert.Null(AppSession.Data.Token);
        }
    }
}
