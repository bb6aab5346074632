/*
 * Manages the app's session against the backend: start-up, sign-in with an optional two-factor
 * code, re-sign-in, feed refresh, sign-out, and local updates to the player's state. All of this
 * state lives in the static AppSession, which some methods persist through AppSession.Save with
 * ISettings, and most changes are announced to other components as IMvxMessenger messages. Every
 * backend call except SignOut runs inside a Polly retry policy that is wrapped by a fallback
 * policy. The fallback's handler, OnNetworkCheckAsync, always throws, so callers get an
 * OutageException or OfflineException instead of the fallback value. The three successful sign-in
 * paths share SaveAppSessionDataAfterLogin, which syncs the user profile, subscribes notification
 * topics and schedules the AppGuard check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cheesebaron.MvxPlugins.Settings;
using MvvmCross.Plugin.Messenger;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service.Guard;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using Polly;

namespace BrariFen.Mobile.Client.Core.Service
{
    public class ManageAppService : IManageAppService
    {
        /// <summary>
        /// All fields are assigned once in the constructor. Session state is not held here but in
        /// the static AppSession.
        /// </summary>
        private ApiProxy _apiProxy;
        private IMvxMessenger _messenger;
        private IPropertyReader _propertyReader;
        private ISettings _settings;
        private ILogService _log;
        private IUserProfileService _userProfileService;
        private INotificationService _notificationService;
        private INetworkService _networkService;
        private AppGuard _appGuard;

        public ManageAppService(ApiProxy apiProxy, IMvxMessenger messenger, IPropertyReader propertyReader, ISettings settings,
            ILogService log,IUserProfileService userProfileService, INotificationService notification, INetworkService networkService, AppGuard appGuard)
        {
            _apiProxy = apiProxy;
            _messenger = messenger;
            _propertyReader = propertyReader;
            _settings = settings;
            _log = log;
            _userProfileService = userProfileService;
            _notificationService = notification;
            _networkService = networkService;
            _appGuard = appGuard;
        }

        /// <summary>
        /// Start-up is retried both on exceptions and on responses that are not OK, unlike the
        /// sign-in methods, which retry only on exceptions.
        /// </summary>
        public async Task<AppStartResult> AppStart(CancellationToken cancellationToken = new CancellationToken())
        {
            // Two retries means up to three attempts: after the first failure it waits 2^1 = 2 s,
            // after the second 2^2 = 4 s. A ProxyException with a status below 400 is not retried
            // and goes straight to the fallback.
            var retryPolicy = Policy.Handle<ProxyException>(x => (int)x.HttpStatusCode >= 400).OrResult<AppStartResult>(x => !x.IsOK())
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            // The "Fallback" result is never returned, because OnNetworkCheckAsync throws on every
            // path and that exception propagates out of ExecuteAsync.
            var fallbackPolicy = Policy<AppStartResult>.Handle<ProxyException>().OrResult(x => !x.IsOK()).FallbackAsync(new AppStartResult { Message = "Fallback" }, async x =>
            {
                await OnNetworkCheckAsync(x);
            });

            // The fallback is the outer policy, so it only sees a failure once the inner retry has
            // given up.
            return await fallbackPolicy.WrapAsync(retryPolicy).ExecuteAsync(DoAppStart, cancellationToken);

        }
        /// <summary>
        /// A start response that is not OK is returned as is, for the retry and the fallback. A
        /// configured language name that CultureInfo does not recognise throws, and so does a
        /// duplicate entry, because Dictionary.Add rejects repeated keys.
        /// </summary>
        private async Task<AppStartResult> DoAppStart(CancellationToken cancellationToken)
        {
            // With Requirelogin, a stored token is not reused across launches: the local sign-in
            // is wiped first, so the start request below goes out with a null token.
            if (AppSession.Data.LoginMethod == LoginMethod.Requirelogin)
            {
                if (!string.IsNullOrEmpty(AppSession.Data.Token))
                {
                    // The profile is passed to CopyToUserProfile and saved while the session still
                    // holds its values, before the fields below are cleared.
                    _apiProxy.Reset();
                    var profile = _userProfileService.Load(AppSession.Data.SecureId);
                    if (profile != null)
                    {
                        AppSession.Data.CopyToUserProfile(profile);
                        _userProfileService.Save(profile, profile.SecureId);
                    }
                    
                    AppSession.IsAuthenticated = false;
                    AppSession.IsAccountVisible = true;
                    AppSession.Data.NickName = string.Empty;
                    AppSession.Data.PrimaryAccount = null;
                    AppSession.Data.Accounts = null;
                    AppSession.Data.Token = null;
                    AppSession.Data.Bonuses = null;
                    AppSession.SecureId = null;
                    AppSession.Data.SignOnTime = null;
                    AppSession.Save(_settings);
                }
            }
            
            // An unparsable or missing value leaves the current EnableLanguages setting unchanged.
            // The same applies to app-enablebiometrics below.
            if (Boolean.TryParse(_propertyReader.GetProperty("app-enablelanguages"), out var enableLanguages))
                AppSession.Data.EnableLanguages = enableLanguages;

            var defaultLanguage = _propertyReader.GetProperty("app-defaultlanguage");

            var availablelanguages = new Dictionary <string, CultureInfo>();
            // If the property is null, Split throws and the attempt fails. Names are used exactly
            // as split, so "en,de" yields the keys "en" and "de".
            var languageNames = _propertyReader.GetProperty("app-availablelanguages").Split(',');

            foreach (var lang in languageNames)
            {
                availablelanguages.Add(lang, new CultureInfo(lang));
            }

            // The configured default only fills an empty language, so a language the user chose
            // earlier is kept.
            if (!string.IsNullOrEmpty(defaultLanguage) && string.IsNullOrEmpty(AppSession.Data.Language))
                AppSession.Data.Language = defaultLanguage;

            // The configured list is only used when the session has none, so a list already held
            // in the session takes precedence over the configuration.
            if (availablelanguages != null && (AppSession.Data.AvailableLanguages == null || AppSession.Data.AvailableLanguages.Count == 0))
                AppSession.Data.AvailableLanguages = availablelanguages;

            if (Boolean.TryParse(_propertyReader.GetProperty("app-enablebiometrics"), out var enableBiometrics))
                AppSession.Data.EnableBiometrics = enableBiometrics;

            var appVersion = _propertyReader.GetAppVersion();
            // The token is read after the Requirelogin block, so it is null when that block
            // cleared it.
            var token = AppSession.Data.Token;
            var language = AppSession.Data.Language;
            var res = await _apiProxy.Start(appVersion, token, language, cancellationToken);

            if (res.IsOK())
            {
                if (res.UpdateAction != null)
                {
                    // An upgrade is only announced for the action "Upgrade", compared
                    // case-insensitively, and only when it carries data.
                    if ("Upgrade".Equals(res.UpdateAction.Action, StringComparison.InvariantCultureIgnoreCase) && res.UpdateAction.Data != null)
                    {
                        string androidFilename = res.UpdateAction.Data;

                        //add file extension
                        if (!androidFilename.EndsWith(".apk"))
                            androidFilename += ".apk";

                        // The file name is published together with the mandatory flag, release
                        // notes and parameters. For example, data "client-2" becomes
                        // "client-2.apk".
                        _messenger.Publish<NewVersionMessage>(new NewVersionMessage(androidFilename, res.UpdateAction.IsMandatoryUpdate, res.UpdateAction.ReleaseNotes, res.UpdateAction.Parameters, this));

                    }
                }

                // A server-side signed-in player makes the session authenticated and replaces the
                // token with the one from the response.
                if (res.PlayerInfo != null && res.PlayerInfo.IsSignedIn)
                {
                    AppSession.IsAuthenticated = true;
                    AppSession.Data.Token = res.PlayerInfo.Token;
                    AppSession.IsAccountVisible = true;
                    _appGuard.ScheduleCheck(3);
                }

                // ClearSession runs before the hub, menu, header, footer, feed, notification and
                // URL fields are assigned, so those fields hold this response's values. Urls must
                // not be null here, or reading Hub throws.
                AppSession.Data.ClearSession();
                AppSession.Data.HubUrl = res.Urls.Hub;
                AppSession.Data.MenuDefinition = res.MenuDefinition;
                AppSession.Data.PlayerMenuDefinition = res.PlayerMenuDefinition;
                AppSession.Data.HeaderDefinition = res.HeaderDefinition;
                AppSession.Data.FooterDefinition = res.FooterDefinition;
                AppSession.Data.HubFeed = res.Feed;
                AppSession.Data.Notifications = res.Notifications;
                
                AppSession.Data.Urls = res.Urls;

                AppSession.Save(_settings);
            }

            // A result that is not OK goes back to the retry and the fallback, which map it to an
            // OfflineException.
            return res;

        }

        public async Task<SignInResult> SignIn(string username, string password)
        {
            // Only exceptions are retried. An unsuccessful sign-in result is returned to the
            // caller as is.
            var retryPolicy = Policy.Handle<ProxyException>(x => (int)x.HttpStatusCode >= 400)
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            var fallbackPolicy = Policy<SignInResult>.Handle<ProxyException>().FallbackAsync(new SignInResult(), async x =>
            {
                await OnNetworkCheckAsync(x);
            });

            return await fallbackPolicy.WrapAsync(retryPolicy).ExecuteAsync(() => DoSignIn(username, password));
        }

        /// <summary>
        /// The current login method is sent with the credentials. Session data is only written when
        /// the result is successful.
        /// </summary>
        async public Task<SignInResult> DoSignIn(string username, string password)
        {
            var res = await _apiProxy.SignIn(username, password, AppSession.Data.LoginMethod);

            if (res.IsSuccesfull)
            {
                await SaveAppSessionDataAfterLogin(res);
            }
            return res;
        }

        /// <summary>
        /// The false fallback value is never returned, because the handler throws, so false comes
        /// only from a server response without success.
        /// </summary>
        public async Task<bool> Verify(string username, string password)
        {
            var retryPolicy = Policy.Handle<ProxyException>(x => (int)x.HttpStatusCode >= 400)
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            var fallbackPolicy = Policy<Boolean>.Handle<ProxyException>().FallbackAsync(false, async x =>
            {
                await OnNetworkCheckAsync(x);
            });

            return await fallbackPolicy.WrapAsync(retryPolicy).ExecuteAsync(() => DoVerify(username, password));
        }



        async public Task<bool> DoVerify(string username, string password)
        {
            var res = await _apiProxy.Verify(username, password);
            return res.IsSuccess;
        }

        public async Task<SignInResult> SendAuthenticateCode(string code)
        {
            var retryPolicy = Policy.Handle<ProxyException>(x => (int)x.HttpStatusCode >= 400)
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            var fallbackPolicy = Policy<SignInResult>.Handle<ProxyException>().FallbackAsync(new SignInResult(), async x =>
            {
                await OnNetworkCheckAsync(x);
            });

            return await fallbackPolicy.WrapAsync(retryPolicy).ExecuteAsync(() => DoSendAuthenticateCode(code));
        }

        /// <summary>
        /// Completes a sign-in that needed a code, and on success saves the session the same way
        /// DoSignIn does.
        /// </summary>
        async public Task<SignInResult> DoSendAuthenticateCode(string code)
        {
            var res = await _apiProxy.SendAuthenticateCode(code);

            if (res.IsSuccesfull)
            {
                await SaveAppSessionDataAfterLogin(res);
            }

            return res;

        }

        public async Task<ResendTwoFactorCodeResult> ResendTwoFactorCode(string username, string password)
        {
            var retryPolicy = Policy.Handle<ProxyException>(x => (int)x.HttpStatusCode >= 400)
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            var fallbackPolicy = Policy<ResendTwoFactorCodeResult>.Handle<ProxyException>().FallbackAsync(new ResendTwoFactorCodeResult(), async x =>
            {
                await OnNetworkCheckAsync(x);
            });

            return await fallbackPolicy.WrapAsync(retryPolicy).ExecuteAsync(() => DoResendTwoFactorCode(username, password));
        }

        /// <summary>
        /// Requests a new code and changes no session state.
        /// </summary>
        async public Task<ResendTwoFactorCodeResult> DoResendTwoFactorCode(string username, string password)
        {
            return await _apiProxy.ResendTwoFactorCode(username, password);
        }

        /// <summary>
        /// Called only with a successful result, and PlayerInfo must not be null. Identity fields
        /// are set before ClearSession, so the values set here come from this result.
        /// </summary>
        async private Task SaveAppSessionDataAfterLogin(SignInResult res)
        {
            AppSession.SecureId = res.PlayerInfo.SecureId;
            AppSession.Data.Token = res.PlayerInfo.Token;
            AppSession.Data.NickName = res.PlayerInfo.NickName;
            AppSession.Data.ClearSession();
            AppSession.Data.Notifications = res.Notifications;

            // The profile is looked up with the new SecureId and may be null. SubscribeInternal
            // handles that case by not recording anything.
            var up = _userProfileService.Load(AppSession.SecureId);

            AppSession.Save(_settings);
            // The profile is first updated from the session and then the session from the profile,
            // so values stored only in the profile reach the session.
            AppSession.Data.CopyToUserProfile(up);
            AppSession.Data.CopyToSession(up);

            AppSession.Data.SignOnTime = DateTime.Now;


            await SubscribeInternal(res.Notifications, AppSession.SecureId, up);


            _userProfileService.Save(up, AppSession.SecureId);
            // Since only successful results arrive here, this sets IsAuthenticated to true.
            AppSession.IsAuthenticated = res.IsSuccesfull;
            // The guard starts once the player counts as signed in, or its first check finds no one.
            _appGuard.ScheduleCheck(3);
            _messenger.Publish(new UserSignInMessage(this, "todo"));
        }

        /// <summary>
        /// The network status is always checked, even on the paths whose exception does not use it.
        /// </summary>
        async private Task OnNetworkCheckAsync<T>(DelegateResult<T> x)
        {
            var networkStatus = await _networkService.Check();

            // An outage is reported only for a ProxyException that is not a timeout and only when
            // the network check says Outage. The exception carries the URL from that check.
            if (x.Exception is ProxyException && !(x.Exception as ProxyException).IsTimeOut && networkStatus.Status == NetworkServiceStatus.Outage)
                throw new OutageException() { Url = networkStatus.Url };

            if (x.Exception is ProxyException && (x.Exception as ProxyException).IsTimeOut)
                throw new OfflineException() { Status = NetworkServiceStatus.Offline };

            // Every other case lands here, including a result that was not OK, where x.Exception
            // is null.
            throw new OfflineException() { Status = NetworkServiceStatus.Error};
        }

        async private Task SubscribeInternal(IList<NotificationGroup> resNotifications, string secureid, UserProfile up)
        {
            // Only items marked IsInternal contribute topics. A topic listed twice is collected
            // twice, and a null notification list throws in the loop.
            var topics = new List<string>();
            foreach (var notifGroup in resNotifications)
            {
                foreach (var item in notifGroup.Items)
                {
                    if (item.IsInternal)
                        topics.Add(item.Topic);
                }
            }

            //subscribe on backend
            var subs = await _userProfileService.EnsureSubscribed(topics, secureid);

            // Without a profile, the backend subscription still happens, but nothing is recorded
            // locally.
            if (up != null)
            {
                // The backend's answer replaces the profile's subscriptions, and then any topic it
                // lacks is added locally.
                up.Subscriptions = subs;

                //if subscription towards the backend failed (like timeout, server down) then
                //firebase notifcations will work but userprofile won't contain the db-specific stuff
                //so lets add it also
                foreach (var t in topics)
                {
                    // For example, with topics ["a", "b", "b"] and a backend subscription covering
                    // "a", Subscription("b") is added once: the second "b" finds the one just
                    // added.
                    if (!up.Subscriptions.Any(x => x.GetTopics().Contains(t)))
                    {
                        up.Subscriptions.Add(new Subscription(t));
                    }
                }
            }
        }

        /// <summary>
        /// Same retry and fallback setup as SignIn, applied to signing in again with a saved token.
        /// </summary>
        public async Task<SignInResult> ReSignIn(string token)
        {
            var retryPolicy = Policy.Handle<ProxyException>(x => (int)x.HttpStatusCode >= 400)
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            var fallbackPolicy = Policy<SignInResult>.Handle<ProxyException>().FallbackAsync(new SignInResult(), async x =>
            {
                await OnNetworkCheckAsync(x);
            });

            return await fallbackPolicy.WrapAsync(retryPolicy).ExecuteAsync(() => DoReSignIn(token));
        }

        async protected Task<SignInResult> DoReSignIn(string token)
        {
            var res = await _apiProxy.ReSignIn(token);

            // The session is cleared before the outcome is known, so even a failed re-sign-in
            // leaves it cleared.
            AppSession.Data.ClearSession();

            if (res.IsSuccesfull)
            {
                await SaveAppSessionDataAfterLogin(res);

            }
            else
            {
                // A failed re-sign-in also drops the SecureId, so the session no longer names a
                // player.
                AppSession.SecureId = null;
            }

            return res;
        }

        /// <summary>
        /// Same retry and fallback setup as SignIn. Returns the feed and also refreshes the
        /// session's notification groups and topic subscriptions.
        /// </summary>
        public async Task<GetFeedResult> GetFeed()
        {
            var retryPolicy = Policy.Handle<ProxyException>(x => (int)x.HttpStatusCode >= 400)
                .WaitAndRetryAsync(2, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            var fallbackPolicy = Policy<GetFeedResult>.Handle<ProxyException>().FallbackAsync(new GetFeedResult(), async x =>
            {
                await OnNetworkCheckAsync(x);
            });
            return fallbackPolicy.WrapAsync(retryPolicy).ExecuteAsync(DoGetFeed).GetAwaiter().GetResult();
        }

        async protected Task<GetFeedResult> DoGetFeed()
        {
            var res = await _apiProxy.GetFeed();

            // The feed's definition replaces the session's notification groups before subscribing
            // to their internal topics.
            AppSession.Data.Notifications = res.Definition;

            var up = _userProfileService.Load(AppSession.Data.SecureId);

            await SubscribeInternal(res.Definition, AppSession.SecureId, up);


             _userProfileService.Save(up, AppSession.Data.SecureId);

            return res;
           
        }


        /// <summary>
        /// No retry or fallback is used here, so proxy exceptions reach the caller. When the
        /// response is not successful, the session is left as it was.
        /// </summary>
        public async Task<SignOutResult> SignOut()
        {
            var token = AppSession.Data.Token;
            var res = await _apiProxy.SignOut(token);

            if (res.IsSuccess)
            {
                _apiProxy.Reset();
                // Same local sign-out as in DoAppStart, followed by messages for sign-out and for
                // the changed account data.
                var profile = _userProfileService.Load(AppSession.Data.SecureId);
                if (profile != null)
                {
                    AppSession.Data.CopyToUserProfile(profile);
                    _userProfileService.Save(profile, profile.SecureId);
                }
               
                AppSession.IsAuthenticated = false;
                AppSession.IsAccountVisible = true;
                AppSession.Data.NickName = string.Empty;
                AppSession.Data.PrimaryAccount = null;
                AppSession.Data.Accounts = null;
                AppSession.Data.Token = null;
                AppSession.Data.Bonuses = null;
                AppSession.SecureId = null;
                AppSession.Data.SignOnTime = null;
                AppSession.Save(_settings);

                _messenger.Publish(new UserSignOutMessage(this));
                _messenger.Publish(new UserAccountUpdatedMessage(this));

            }

            return res;
        }

        /// <summary>
        /// Returns the definition held in AppSession, with no network call. DoAppStart replaces it
        /// on each OK start response. The same applies to the two getters below.
        /// </summary>
        public IList<NavigationMenuItemDto> GetAppMenu()
        {
            return AppSession.Data.MenuDefinition;
        }

        public IList<NavigationMenuItemDto> GetUserMenu()
        {
            return AppSession.Data.PlayerMenuDefinition;
        }

        public IList<NavigationMenuItemDto> GetHeaderMenu()
        {
            return AppSession.Data.HeaderDefinition;
        }

        /// <summary>
        /// Updates are ignored when info is null, when no one is signed in, or when SecureId is
        /// missing or "0". In those cases no message is published.
        /// </summary>
        public void UpdatePlayerInfo(PlayerInfo info)
        {

            if (info != null && IsAuthenticated && info.SecureId != null && !info.SecureId.Equals("0"))
            {
                AppSession.Data.Accounts = info.Accounts;
                AppSession.Data.PrimaryAccount = info.PrimaryAccount;

                if (AppSession.Data.IsMarketingConsent != info.IsMarketingConsent)
                {
                    // The topic subscription is only re-ensured when the consent flag actually
                    // changes.
                    AppSession.Data.IsMarketingConsent = info.IsMarketingConsent;

                    //always set up topic in accord with regarding the marketing consent
                    _userProfileService.EnsureSubscribed(info.SecureId);

                }

                // Sign-on time is derived backwards from the server's logged-in duration:
                // LoggedTimeSec = 90 gives a time 90 seconds before now.
                AppSession.Data.SignOnTime = DateTime.Now.AddSeconds(-1 * info.LoggedTimeSec);
                AppSession.Data.NotificationCount = info.NotificationCount;
                AppSession.Data.IsNotificationAvailable = info.IsNotificationAvailable;
                _messenger.Publish(new UserInfoUpdatedMessage(this));
            }
        }

        /// <summary>
        /// A null argument keeps the current value. The message is published either way, and
        /// nothing is saved to settings.
        /// </summary>
        public void UpdateAccounts(AccountDetailItemDto primaryAccount, List<AccountGroup> accounts)
        {
            if (accounts != null)
                AppSession.Data.Accounts = accounts;

            if (primaryAccount != null)
                AppSession.Data.PrimaryAccount = primaryAccount;

            _messenger.Publish(new UserAccountUpdatedMessage(this));
        }

        /// <summary>
        /// Null keeps the current bonuses. The message is published either way.
        /// </summary>
        public void UpdateBonuses(IList<Bonus> bonuses)
        {
            if (bonuses != null)
                AppSession.Data.Bonuses = bonuses;

            _messenger.Publish(new UserInfoUpdatedMessage(this));
        }

        /// <summary>
        /// Only memory and a message are updated. Nothing is saved to settings.
        /// </summary>
        public void UpdateNotification(int count, bool notifAvailable)
        {
            AppSession.Data.NotificationCount = count;
            AppSession.Data.IsNotificationAvailable = notifAvailable;
            _messenger.Publish(new UserInfoUpdatedMessage(this));
        }

        /// <summary>
        /// Unlike the Update methods, this one persists the change immediately.
        /// </summary>
        public void SetLanguage(string language)
        {
            AppSession.Data.Language = language;
            AppSession.Save(_settings);
        }

        /// <summary>
        /// The audit must run before the assignment, because it compares against the previous
        /// method. Being async void, it performs that comparison synchronously before its first
        /// await, so the order holds. A failed audit is only logged.
        /// </summary>
        public void SetLoginMethod(LoginMethod loginMethod)
        {
            SendAuditLoginMethodChanged(loginMethod);
            AppSession.Data.LoginMethod = loginMethod;
            AppSession.Save(_settings);
        }
        

        /// <summary>
        /// Nothing is sent when the method is unchanged or no token is stored. Changes that do not
        /// involve biometric login send no audit either.
        /// </summary>
        private async void SendAuditLoginMethodChanged(LoginMethod loginMethod)
        {
            if ((AppSession.Data.LoginMethod != loginMethod) && !(string.IsNullOrEmpty(AppSession.Data.Token)))
            {
                try
                {
                    // Leaving biometric login is checked first, so a switch away from it always
                    // sends DisableBiometrics.
                    if(AppSession.Data.LoginMethod == LoginMethod.Biometriclogin)
                    {
                        await _apiProxy.PlayerAudit(AppSession.Data.Token, AuditCode.DisableBiometrics, null);
                    }
                    else if (loginMethod == LoginMethod.Biometriclogin)
                    {
                        await _apiProxy.PlayerAudit(AppSession.Data.Token, AuditCode.EnableBiometrics, null);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Reads the flag held in the static AppSession, which the sign-in, start and sign-out
        /// paths set.
        /// </summary>
        public bool IsAuthenticated { get => AppSession.IsAuthenticated; }
    }
}
