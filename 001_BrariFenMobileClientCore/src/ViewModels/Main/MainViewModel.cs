/*
 * Backs a screen whose content is a web page. It holds the page address in Url, takes calls from
 * the page (player data, bonuses, accounts, notification subscriptions), passes them to the app
 * and profile services, and answers by dispatching DOM events through
 * WebViewAdapter.CallJavaScript. The constructor subscribes to messenger messages for sign-out,
 * network status, orientation, keyboard and notification toggling. A status that leaves the screen
 * offline starts a 3-second timer; each tick, like ReloadCommand, retries app start, and the timer
 * is dropped once a reload finds the screen online. _timerIsRunning keeps timer and manual reloads
 * from overlapping, and _timerLock guards the timer.
 */
using System;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Xamarin.Essentials;
using ISettings = Cheesebaron.MvxPlugins.Settings.ISettings;
using BrariFen.Mobile.Client.Core;
using System.Threading;
using System.Threading.Tasks;
using Cheesebaron.MvxPlugins.Settings;
using System.Collections.Generic;
using System.Linq;
using IDispatcher = MvvmCross.Base.IMvxMainThreadAsyncDispatcher;
using System.Timers;
using MvvmCross.Views;

namespace BrariFen.Mobile.Client.Core.ViewModels.Main
{
    public class MainViewModel : BaseViewModel<MainViewModelNavParam>
    {
        private readonly IMvxLog _log;
        private readonly ILogService _logservice;
        private readonly ISettings _settings;
        private MvxSubscriptionToken _toggleNotifToken;
        private MvxSubscriptionToken _softKeyboardNotifToken;
        private MvxSubscriptionToken _signoutToken;
        private MvxSubscriptionToken _offlineToken;
        private MvxSubscriptionToken _orientationChangedToken;
        private IUserProfileService _userProfileService;

        public MvxAsyncCommand<LiveNotification> SetNotificationCommand { get; private set; }
        public MvxAsyncCommand<LiveNotification> GetNotificationCommand { get; private set; }

        public MvxAsyncCommand ReloadCommand { get; private set; }


        /// <summary>
        /// Incremented once per constructor call and read nowhere in this class; being static, it
        /// is shared by all instances.
        /// </summary>
        public static int MID = 0;

        /// <summary>
        /// OnSetNotification runs each subscribe or unsubscribe inside this scope, although its
        /// command allows concurrent executions.
        /// </summary>
        readonly TaskSynchronizationScope _lock = new TaskSynchronizationScope();

        public IMvxInteraction MessageInteraction => _messageInteraction;
        private MvxInteraction _messageInteraction = new MvxInteraction();
        /// <summary>
        /// Starts empty; OnNetworkStatus fills it with a localized offline or error text.
        /// </summary>
        private string _offlineMessage = string.Empty;
        private string _url = null;

        /// <summary>
        /// Raised on each OrientationChangedMessage so the view can react; it carries no data.
        /// </summary>
        private MvxInteraction _orientationChanged = new MvxInteraction();
        private System.Timers.Timer _timer;
        /// <summary>
        /// Set while a timer or manual reload runs. Volatile because the timer callback runs on a
        /// thread-pool thread while the manual reload uses it from the UI side.
        /// </summary>
        private volatile bool _timerIsRunning = false;
        /// <summary>
        /// Guards _timer, which the network status handler and the reloads create and clear on
        /// different threads.
        /// </summary>
        private readonly object _timerLock = new object();

        /// <summary>
        /// Subscribes to five messenger messages. The tokens are kept in fields because an
        /// MvvmCross subscription lasts only while its token is referenced.
        /// </summary>
        public MainViewModel(IMvxMessenger messenger, IManageAppService manageAppService, IMvxLog log, ISettings settings, IUserProfileService userProfileService,ILogService logService,ICookieHelper cookieHelper)
        {
            ManageAppService = manageAppService;
            CookieHelper = cookieHelper;
            Messenger = messenger;
            _log = log;
            _logservice = logService;
            MID++;
            _settings = settings;
            _toggleNotifToken = Messenger.Subscribe<ToggleNotificationMessage>(OnToggleNotification);
            _softKeyboardNotifToken = Messenger.Subscribe<SoftKeyboardMessage>(OnSoftKeyboardNotification);
            _signoutToken = messenger.Subscribe<UserSignOutMessage>(OnSignOut);
            _offlineToken = messenger.Subscribe<NetworkStatusMessage>(OnNetworkStatus);
            _orientationChangedToken = messenger.Subscribe<OrientationChangedMessage>(OnOrientationChanged);
            _userProfileService = userProfileService;

            // The notification commands may overlap, but ReloadCommand reports that it cannot
            // execute while a run is in progress.
            SetNotificationCommand = new MvxAsyncCommand<LiveNotification>(OnSetNotification, allowConcurrentExecutions: true);
            GetNotificationCommand = new MvxAsyncCommand<LiveNotification>(OnGetNotification, allowConcurrentExecutions: true);

            ReloadCommand = new MvxAsyncCommand(OnReload, allowConcurrentExecutions: false);
        }
        public ICookieHelper CookieHelper { get; set; }

        public string OfflineMessage
        {
            get { return _offlineMessage; }
            // Every set raises a change, even when the text is the same.
            set { _offlineMessage = value; RaisePropertyChanged(() => OfflineMessage); }
        }


        /// <summary>
        /// Has no change notification of its own, so OnNetworkStatus raises it explicitly after
        /// setting Offline.
        /// </summary>
        public bool ReloadMessageVisible { get { return Offline; } }

       

        /// <summary>
        /// Sends the page back to the hub address. If the session data or its Urls is null, Url
        /// becomes null and no channel is set up.
        /// </summary>
        private void OnSignOut(UserSignOutMessage obj)
        {
            Url = AppSession.Data?.Urls?.Hub;


        }


        /// <summary>
        /// Setting Url stores the value first, then ensures a cookie channel for non-empty values.
        /// A failure there is only logged, and the change notification is raised in every case,
        /// including null or empty values.
        /// </summary>
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
                try
                {
                    if(!string.IsNullOrEmpty(value))
                        CookieHelper.EnsureChannel(value);
                }
                catch (Exception ex)
                {
                    _log.Error(ex.ToString());
                }
                RaisePropertyChanged(() => Url);
            }
        }

        public ICommonWebViewAdapter WebViewAdapter { get; set; }
        public IManageAppService ManageAppService { get; }
        public IMvxMessenger Messenger { get; }

  
        public IMvxInteraction OrientationChanged => _orientationChanged;
        public ReloadViewInteractType ReloadViewInteractType { get;  set; }

        public override async Task Initialize()
        {
            await base.Initialize();
        }
        

        /// <summary>
        /// Uses the session's hub address when it has one; otherwise Url keeps its current value,
        /// which is null for a new instance.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();
            if (!string.IsNullOrEmpty(AppSession.Data.HubUrl))
                Url = AppSession.Data.HubUrl;
        }
        /// <summary>
        /// Only a non-null parameter with a non-empty URL changes anything. The navigation is
        /// logged as a Navigate event carrying the URL, then Url is set, which also sets up its
        /// cookie channel.
        /// </summary>
        public override void Prepare(MainViewModelNavParam parameter)
        {
         
            if (parameter != null && !string.IsNullOrEmpty(parameter.Url))
            {
                var properties = new Dictionary<string, string>()
                {
                    { "Url",parameter.Url}
                };

                _logservice.LogEvent("Navigate", properties);

                Url = parameter.Url;
            }
            
        }
        
		/// <summary>
		/// Stops full screen mode before the view goes away; nothing happens when no adapter is
		/// set.
		/// </summary>
		public override void ViewDisappearing()
        {
            WebViewAdapter?.StopFullScreen();
            base.ViewDisappearing();
        }

        private void OnOrientationChanged(OrientationChangedMessage obj)
        {
            _orientationChanged.Raise();
        }
        /// <summary>
        /// Checks the page's player against the session first, then stores the player info even if
        /// that check threw. Offline and outage failures become NetworkStatusMessages, which this
        /// instance receives in OnNetworkStatus; other failures show the Error_Ooops text and are
        /// logged.
        /// </summary>
        public void OnSetPlayerData(PlayerInfo playerInfo)
        {
            try
            {
                EnsurePlayerId(playerInfo?.SecureId, playerInfo);
            }
            catch (OfflineException ex)
            {
                _log.Error(ex,nameof(OnSetPlayerData));
                Messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Offline));
            }
            catch (OutageException ex)
            {
                _log.Error(ex, nameof(OnSetPlayerData));
                Messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Outage, ex.Url));
            }
            catch (Exception ex)
            {
                _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                _logservice.Error(ex);
            }

            if (playerInfo != null)
                ManageAppService.UpdatePlayerInfo(playerInfo);
        }

        /// <summary>
        /// Compares the page's player with the session. If the session id is set and differs,
        /// ignoring case (a null secureid counts as different), the page is cleared, the session
        /// token re-signs in and the page refreshes on success. The same id does nothing. With no
        /// session id and a non-empty secureid, sign-in runs in the background; with no id on
        /// either side nothing happens. Example: session AB12 and page ab12 match, while session
        /// AB12 and page null trigger a re-sign-in.
        /// </summary>
        private void EnsurePlayerId(string secureid, PlayerInfo info = null)
        {
            if (AppSession.Data.SecureId != null)
            {
                if (!AppSession.Data.SecureId.Equals(secureid, StringComparison.InvariantCultureIgnoreCase))
                {
                    WebViewAdapter?.Clear();
                    // Blocks the calling thread (the page's bridge thread) until the re-sign-in
                    // completes; failures come out unwrapped, for the offline and outage handlers.
                    var signInResult = ManageAppService.ReSignIn(AppSession.Data.Token).GetAwaiter().GetResult();

                    // Without a successful result the page stays cleared.
                    if (signInResult.IsSuccesfull)
                    {
                        WebViewAdapter?.Refresh();
                    }

                }
            }
            else
            {
                if (!string.IsNullOrEmpty(secureid))
                {
                    // The background task is not awaited, so it catches its own exceptions and
                    // reports them like the callers do; the caller returns before sign-in ends.
                    Task.Run(async () =>
                    {
                        try
                        {
                            
                            string domain = CookieHelper.GetDomain(Url);
                            // Syncs the page's SessionId cookie through Sync2Http before signing
                            // in with a null token.
                            CookieHelper.Sync2Http(Url, "SessionId");

                            SignInResult signInResult = ManageAppService.ReSignIn(null).GetAwaiter().GetResult();
                            GetFeedResult res = ManageAppService.GetFeed().GetAwaiter().GetResult();
                            // The session is marked authenticated and the player info stored once
                            // GetFeed returns; the sign-in message is published only for a
                            // successful result.
                            AppSession.IsAuthenticated = true;
                            ManageAppService.UpdatePlayerInfo(info);

                            if(signInResult.IsSuccesfull)
                                Messenger.Publish(new UserSignInMessage(this, signInResult.PlayerInfo.Token));
                        }
                        catch (OfflineException ex)
                        {
                            _log.Error(ex, "EnsureId");
                            Messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Offline));
                        }
                        catch (OutageException ex)
                        {
                            _log.Error(ex, "EnsureId");
                            Messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Outage, ex.Url));
                        }
                        catch (Exception ex)
                        {
                            _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                            _logservice.Error(ex);
                        }
                    });

                }
            }

        }

        public void OnSetAccounts(AccountDetailItemDto primaryAccount, List<AccountGroup> accounts)
        {
            ManageAppService.UpdateAccounts(primaryAccount, accounts);
        }

        public void OnSetNotification(int count, bool notifAvailable)
        {
            ManageAppService.UpdateNotification(count, notifAvailable);
        }

        /// <summary>
        /// Answers the page's request for its stored subscriptions. A subscription for the
        /// session's SecureId matches when its Key1 equals the request's, ignoring case; Key2 is
        /// compared only when the request gives one. Example: a request with Key1 sport and an
        /// empty Key2 matches stored items with Key1 SPORT, whatever their Key2. arg.Key1 must not
        /// be null, since Equals is called on it. Each match adds its Topic as the item Tag, plus
        /// its Data.
        /// </summary>
        private async Task OnGetNotification(LiveNotification arg)
        {

            var ctx = arg.Context;
            var all = _userProfileService.GetAll(AppSession.SecureId);

            var matches = all.Where(x => arg.Key1.Equals(x.Key1, StringComparison.InvariantCultureIgnoreCase)
            && (string.IsNullOrEmpty(arg.Key2) || arg.Key2.Equals(x.Key2, StringComparison.InvariantCultureIgnoreCase)));

            var res = LiveGetNotificationResponse.Ok(ctx);

            foreach (var subscription in matches)
            {
                LiveNotificationItem item = new LiveNotificationItem();
                item.Tag = subscription.Topic;
                item.Data = subscription.Data;

                res.Notifications.Items.Add(item);
            }

            // The serialized event object becomes the options of the CustomEvent dispatched to the
            // page.
            var json = JsonConvert.SerializeObject(new Event<LiveGetNotificationResponse>(res));
            var script = "var p = " + json + "; var event = new CustomEvent('nortaria.xamarin.getNotificationsResponse', p);  window.dispatchEvent(event);";

            // The script runs through the main-thread dispatcher, as web view calls belong on the
            // UI thread.
            var dispatcher = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>();
            await dispatcher.ExecuteOnMainThreadAsync(() =>
            {
                WebViewAdapter?.CallJavaScript(script);
            });
        }
 
        /// <summary>
        /// When Selected, the tag is subscribed with the keys, data and TTL for the session's
        /// SecureId; otherwise it is unsubscribed. Success is reported to the page with a
        /// setNotificationResponse event. Any exception, including one from the script call,
        /// becomes an ErrorMessage, and the page then gets no response.
        /// </summary>
        private async Task OnSetNotification(LiveNotification arg)
        {
            await _lock.RunAsync(async () =>
            {
                try
                {
                    var ctx = arg.Context;

                    if (arg.Selected)
                        await _userProfileService.Subscribe(arg.TagValue, AppSession.SecureId, arg.Key1, arg.Key2, arg.Data, arg.TTL);
                    else
                        await _userProfileService.Unsubscribe(arg.TagValue, AppSession.SecureId);

                    var json = JsonConvert.SerializeObject(new Event<LiveSetNotificationResponse>(LiveSetNotificationResponse.Ok(ctx)));
                    // Unlike the get response, the JSON is passed straight as the CustomEvent
                    // options instead of through a variable.
                    var script = "var event = new CustomEvent('nortaria.xamarin.setNotificationResponse', " + json + "); window.dispatchEvent(event);";
                    var dispatcher = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>();
                    await dispatcher.ExecuteOnMainThreadAsync(() => WebViewAdapter.CallJavaScript(script));

                }
                catch (Exception)
                {
                    Messenger.Publish(new ErrorMessage(this, TextSource.GetText("Error_Ooops")));
                }
            });


        }

        public void OnToggleNotification(ToggleNotificationMessage msg)
        {
            // A plain Event with no detail; nothing is sent when no adapter is set.
            var script = "var event = new Event('nortaria.xamarin.toggleNotification'); window.dispatchEvent(event);";
            WebViewAdapter?.CallJavaScript(script);
        }
        public void OnSoftKeyboardNotification(SoftKeyboardMessage msg)
        {
            var keyboardState = "";
            if (msg.State == SoftKeyboardState.Show)
            {
                keyboardState = "Shown";
            }
            else if(msg.State == SoftKeyboardState.Hide)
            {
                keyboardState = "Hidden";
            }
            // A state other than Show or Hide gives an empty suffix, so the event is dispatched as
            // 'nortaria.xamarin.softKeyboard'. Example: Show with height 300 gives
            // softKeyboardShown with detail.height 300.
            var script = $"var event = new CustomEvent('nortaria.xamarin.softKeyboard{keyboardState}', {{ detail: {{ height:{msg.Height} }} }});window.dispatchEvent(event);";

            WebViewAdapter?.CallJavaScript(script);
        }

        /// <summary>
        /// Does the same player check as OnSetPlayerData but without player info, so a background
        /// sign-in passes null to UpdatePlayerInfo. The bonuses are stored whatever the check did.
        /// </summary>
        public void OnSetBonuses(IList<Bonus> bonuses,string playerId)
        {

            try
            {
                EnsurePlayerId(playerId);
            }
            catch (OfflineException ex)
            {
                _log.Error(ex, "EnsureId");
                Messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Offline));
            }
            catch (OutageException ex)
            {
                _log.Error(ex, "EnsureId");
                Messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Outage, ex.Url));
            }
            catch (Exception ex)
            {
                _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                _logservice.Error(ex);
            }
            ManageAppService.UpdateBonuses(bonuses);            

        }

        /// <summary>
        /// Records the status in the session and shows the offline view for Offline and Error.
        /// Error also returns to the hub and shows the Error_Ooops text. Outage shows the offline
        /// view when the message has no URL or its URL matches the current page; otherwise the page
        /// moves to the given URL and Offline stays false. Any other status clears Offline, and the
        /// offline text is still set but hidden.
        /// </summary>
        private void OnNetworkStatus(NetworkStatusMessage obj)
        {
            AppSession.ServiceStatus = obj.Status;
            Offline = obj.Status == NetworkServiceStatus.Offline || obj.Status == NetworkServiceStatus.Error;
            OfflineMessage = TextSource.GetText("Msg_Offline");
            if (obj.Status == NetworkServiceStatus.Error)
            {
                Url = AppSession.Data?.Urls?.Hub;
                OfflineMessage = TextSource.GetText("Error_Ooops");
            }
            else if(obj.Status == NetworkServiceStatus.Outage)
            {
                // Before any page was loaded there is no current page: the view moves to the
                // reported address.
                Uri currentUri = string.IsNullOrEmpty(Url) ? null : new Uri(Url);
                Uri outageUri = string.IsNullOrEmpty(obj.Url) ? null : new Uri(obj.Url);

                // Example: an outage for the page already shown marks the screen offline, while
                // one for another address navigates there.
                if (string.IsNullOrEmpty(obj.Url) || UriHelper.CompareUriWithPath(currentUri,outageUri))
                {
                    Offline = true;
                    OfflineMessage = TextSource.GetText("Msg_Offline");
                }

                else
                    Url = obj.Url;
            }

            RaisePropertyChanged(() => ReloadMessageVisible);

            // A timer is created only when the screen is offline and none exists, so repeated
            // offline messages share one. Coming back online here does not stop it; only OnReload
            // does.
            lock (_timerLock)
            {
                if(Offline && _timer == null)
                {
                    _timer = new System.Timers.Timer();
                    // Ticks every 3000 ms, and System.Timers.Timer repeats by default until
                    // OnReload stops it.
                    _timer.Interval = 3000;
                    _timer.Elapsed += _timer_Elapsed;
                    _timer.Enabled = true;
                    _timer.Start();
                }
            }
            
        }
        /// <summary>
        /// Runs on a thread-pool thread. Because the method is async void, exceptions are caught
        /// here instead of escaping the timer; a tick that finds a reload running is skipped.
        /// </summary>
        private async void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!_timerIsRunning)
            {
                try
                {
                    _timerIsRunning = true;
                    await OnReload(true);
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "ConnectivityReloader"); // don't want to crash the app
                }
                finally
                {
                    _timerIsRunning = false;
                }
            }
        }

        private async Task OnReload()
        {
            // A manual reload is skipped while a timer retry is running, and the timer skips its
            // ticks while this one runs, which avoids two app starts at once.
            if (!_timerIsRunning)
            {
                try
                {
                    _timerIsRunning = true;
                    await OnReload(false);
                }
                finally
                {
                    _timerIsRunning = false;
                }
            }
        }

        /// <summary>
        /// Retries app start. Manual runs show and hide a progress indicator through
        /// MessageInteraction, while timer runs stay silent. Without internet access nothing else
        /// happens and the timer keeps ticking. If the API already started, the screen just goes
        /// online. Otherwise the saved profile is loaded into the session and AppStart is called;
        /// on success the session is marked started, the started and sign-in messages go out and
        /// the screen goes online. Offline and outage failures are republished as network status
        /// messages.
        /// </summary>
        private async Task OnReload(bool isTimerEvent)
        {
            var start = DateTime.UtcNow;

            if (!isTimerEvent)
            {
                ReloadViewInteractType = ReloadViewInteractType.StartReloadProgerss;
                _messageInteraction.Raise();
            }
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (!AppSession.ApiStarted)
                {
                    try
                    {
                        Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

                        if (!string.IsNullOrEmpty(AppSession.Data.SecureId))
                        {
                            UserProfile up = _userProfileService.Load(AppSession.Data.SecureId);
                            AppSession.Data.CopyToSession(up);
                        }

                        AppStartResult res = await ManageAppService.AppStart(default);
                        if (res.IsOK())
                        {
                            AppSession.ApiStarted = true;
                            Messenger.Publish(new AppStartedMessage(this, res));
                            if (res.PlayerInfo != null && res.PlayerInfo.IsSignedIn)
                                Messenger.Publish(new UserSignInMessage(this, res.PlayerInfo.Token));
                            IDictionary<string, string> properties = new Dictionary<string, string>();
                            if (res.PlayerInfo != null)
                                properties.Add("SecureId", res.PlayerInfo.SecureId);

                            _logservice.LogEvent("Apicall - AppStart", properties);
                            Offline = false;
                            // Re-announces the unchanged Url so views bound to it see it again.
                            await RaisePropertyChanged(() => Url);
                        }
                        else
                        {
                            // A failed start leaves Offline as it was, so the timer keeps
                            // retrying.
                            Messenger.Publish(new ErrorMessage(this, res.Message));
                        }
                    }
                    catch (OfflineException ex)
                    {
                        _log.Error(ex, nameof(OnReload));
                        Messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Offline));
                    }
                    catch (OutageException ex)
                    {
                        _log.Error(ex, nameof(OnReload));
                        Messenger.Publish(new NetworkStatusMessage(this, NetworkServiceStatus.Outage, ex.Url));
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex, nameof(OnReload));
                        _logservice.Error(ex);
                    }
                }
                else
                {
                    Offline = false;
                    await RaisePropertyChanged(() => Url);
                }
            }

            if (!isTimerEvent)
            {
                // Example: a manual reload without internet ends within a few milliseconds and
                // then waits 1000 ms, while one that takes 60 ms stops the indicator at once.
                if ((DateTime.UtcNow - start).TotalMilliseconds <= 50)
                {
                    // keep the indicator visible for a moment, so it won't blink
                    await Task.Delay(1000);
                }

                ReloadViewInteractType = ReloadViewInteractType.StopReloadProgress;
                _messageInteraction.Raise();
            }

            // Once the screen is online, the timer is stopped and cleared under the lock, so the
            // next offline status starts a fresh one.
            if (!Offline)
            {
                lock (_timerLock)
                {
                    if(_timer != null)
                    {
                        _timer.Stop();
                        _timer = null;
                    }
                }
            }
        }
    }
}
