/*
 * Runs the main shell screen. It starts the backend session once, builds the header menu, exposes
 * account and notification values read from AppSession for binding, and turns messenger events
 * into property changes and view interactions. The constructor subscribes to seven message types
 * and keeps each token. Handlers such as OnAppStarted, OnSignIn and OnSignOut refresh the menu,
 * reload the user profile or unsubscribe notifications. Initialize loads configuration properties
 * into AppSession and calls StartApi while the API is not yet started. Prepare with a parameter
 * stores a pending notification URL in static fields, which ViewAppeared later consumes to
 * navigate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Menu;
using Cheesebaron.MvxPlugins.Settings;
using BrariFen.Mobile.Client.Core.ViewModels.Settings;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace BrariFen.Mobile.Client.Core.ViewModels.Main
{
    /// <summary>
    /// The generic base supplies a MainContainerViewModelNavParam to Prepare(parameter); its Url
    /// and RequestId mark a pending notification.
    /// </summary>
    public class MainContainerViewModel : BaseViewModel<MainContainerViewModelNavParam>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IManageAppService _manageAppService;
        private readonly IMvxMessenger _messenger;
        private readonly ISettings _settings;
        private readonly IMvxLog _log;
        private IPropertyReader _reader;
        /// <summary>
        /// MvvmCross messenger subscriptions are held weakly by default, so each token is kept in a
        /// field for as long as the view model lives; dropping a token would end that subscription.
        /// </summary>
        private MvxSubscriptionToken _apistarttoken;
        private MvxSubscriptionToken _onupdatetoken;
        private MvxSubscriptionToken _userAccountToken;
        private MvxSubscriptionToken _onsignout;
        private MvxSubscriptionToken _onsignin;
        private MvxSubscriptionToken _notificationCountToken;
        private IUserProfileService _userProfileService;
        private INotificationService _notificationService;
        private ILogService _logservice;
        private MessengerProxy _messengerProxy;
        private MvxSubscriptionToken _signOutRequestedToken;
        /// <summary>
        /// Static, so a pending notification outlives the instance that received it. Prepare sets
        /// both fields, and ViewAppeared clears them after navigating once.
        /// </summary>
        public static bool _notif;
        public static string _url;

        public IMvxAsyncCommand ShowMenuCommand { get; private set; }
        public IMvxAsyncCommand ShowUserPanel { get; private set; }
        public IMvxAsyncCommand<string> GoHomeCommand { get; }
        public IMvxAsyncCommand GoToSettingsCommand { get; private set; }
        public MvxAsyncCommand SignOutCommand { get; set; }
        /// <summary>
        /// Interactions let the view react without the view model holding a reference to it; each
        /// Raise reaches whatever view handler is currently attached.
        /// </summary>
        private MvxInteraction<string> _sdialogInteract = new MvxInteraction<string>();
        private MvxInteraction _menuButtons = new MvxInteraction();
        private MvxInteraction _subscribeInteract = new MvxInteraction();
        private MvxInteraction _rightDrawerInteract = new MvxInteraction();

        /// <summary>
        /// RefreshMenu assigns a new list through the HeaderMenu setter and then adds items to that
        /// list.
        /// </summary>
        protected IList<MenuItemViewModel> _headermenu = new List<MenuItemViewModel>();

        public MainContainerViewModel(
            IMvxNavigationService navigationService,
            IManageAppService manageAppService,
            IMvxMessenger messenger,
            IMvxLog log,
            ISettings settings,
            IUserProfileService userProfileService,
            INotificationService notificationService,
            ILogService logService,
            IPropertyReader reader,
            MessengerProxy messengerProxy
        )
        {
            _navigationService = navigationService;
            _manageAppService = manageAppService;
            _messenger = messenger;
            _settings = settings;
            _log = log;
            _reader = reader;
            ShowMenuCommand = new MvxAsyncCommand(NavigateToMenuAsync);
            ShowUserPanel = new MvxAsyncCommand(NavigateToUserPanelAsync);
            GoHomeCommand = new MvxAsyncCommand<string>(GoHomeAsync);
            GoToSettingsCommand = new MvxAsyncCommand(GoToSettingsAsync);

            // Two of these handlers publish messages themselves: OnAppStarted publishes
            // UserInfoUpdatedMessage, which OnUpdate here also receives.
            _apistarttoken = messenger.Subscribe<AppStartedMessage>(OnAppStarted);
            _onupdatetoken = messenger.Subscribe<UserInfoUpdatedMessage>(OnUpdate);
            _userAccountToken = messenger.Subscribe<UserAccountUpdatedMessage>(OnAccountUpdate);
            _signOutRequestedToken = messenger.Subscribe<UserSignOutRequestedMessage>(OnSignOutRequested);
            SignOutCommand = new MvxAsyncCommand(SignOutAsync);
            _onsignout = messenger.Subscribe<UserSignOutMessage>(OnSignOut);
            _onsignin = messenger.Subscribe<UserSignInMessage>(OnSignIn);
            _notificationCountToken = messenger.Subscribe<NotificationCountChangedMessage>(OnNotificationCountChange);
            _userProfileService = userProfileService;
            _notificationService = notificationService;
            _logservice = logService;
            _messengerProxy = messengerProxy;
        }

        /// <summary>
        /// Only asks the app service to sign out; no view state changes here.
        /// </summary>
        private async Task SignOutAsync(CancellationToken arg)
        {
            _manageAppService.SignOut();
        }

        /// <summary>
        /// Passes the request text to the view through SDialogInteract; the view decides how to
        /// show it.
        /// </summary>
        private void OnSignOutRequested(UserSignOutRequestedMessage obj)
        {
            _sdialogInteract.Raise(obj.Message);
        }

        public IMvxInteraction<string> SDialogInteract => _sdialogInteract;

        /// <summary>
        /// Both values are computed from AppSession, so this only tells bindings to read them
        /// again.
        /// </summary>
        private void OnNotificationCountChange(NotificationCountChangedMessage obj)
        {
            RaisePropertyChanged(() => NotificationCount);
            RaisePropertyChanged(() => IsNotificationAvailable);
        }

        /// <summary>
        /// The primary account balance shown on the user button may have changed, and
        /// RefreshMenuButtons lets the view rebuild its buttons.
        /// </summary>
        private void OnAccountUpdate(UserAccountUpdatedMessage obj)
        {
            RaisePropertyChanged(() => UserButton);
            _menuButtons.Raise();
        }

        public IMvxInteraction RefreshMenuButtons => _menuButtons;
        public IMvxInteraction SubscribeInteract => _subscribeInteract;
        public IMvxInteraction RightDrawerInteract => _rightDrawerInteract;

        /// <summary>
        /// Reads the same flag as IsAuthenticated; only the property name raised for bindings
        /// differs.
        /// </summary>
        public bool IsPlayerInfoVisible
        {
            get { return _manageAppService.IsAuthenticated; }
        }

        public bool IsAuthenticated
        {
            get { return _manageAppService.IsAuthenticated; }
        }

        public IList<MenuItemViewModel> HeaderMenu
        {
            get
            {
                return _headermenu;
            }
            set
            {
                _headermenu = value;
                RaisePropertyChanged(nameof(HeaderMenu));
            }
        }

        /// <summary>
        /// Null when signed out or when there is no primary account. For example, an authenticated
        /// session whose PrimaryAccount is null gives null rather than 0.
        /// </summary>
        public decimal? UserButton
        {
            get => AppSession.IsAuthenticated && AppSession.Data.PrimaryAccount != null
                ? AppSession.Data.PrimaryAccount.Value
                : (decimal?)null;
        }


        public string UserButtonCurrency
        {
            get => AppSession.IsAuthenticated && AppSession.Data.PrimaryAccount != null
                ? AppSession.Data.PrimaryAccount.Currency
                : String.Empty;
        }

        /// <summary>
        /// Gives 0 whenever the session is not authenticated, whatever AppSession.Data still holds.
        /// </summary>
        public int NotificationCount
        {
            get => AppSession.IsAuthenticated
                ? AppSession.Data.NotificationCount
                : 0;
        }

        public bool IsNotificationAvailable
        {
            get => AppSession.IsAuthenticated && AppSession.Data.IsNotificationAvailable;
        }

        private ICommand _headerMenuCommand;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand HeaderMenuCommand
        {
            get
            {
                _headerMenuCommand = _headerMenuCommand ??
                                     new MvxCommand<MenuItemViewModel>(DoHeaderMenuCommand);
                return _headerMenuCommand;
            }
        }

        /// <summary>
        /// Dispatches on the item's action type. Browser items open MainViewModel at the item's
        /// URL, message items publish ToggleNotificationMessage, and settings items open
        /// SettingsViewModel. Any other type does nothing.
        /// </summary>
        public void DoHeaderMenuCommand(MenuItemViewModel vm)
        {
            if (vm.MenuActionType == MenuActionType.BrowserNavigate)
                _navigationService.Navigate<MainViewModel, MainViewModelNavParam>(
                    new MainViewModelNavParam() { Url = vm.Url });
            else if (vm.MenuActionType == MenuActionType.Messages)
            {
                _messenger.Publish(new ToggleNotificationMessage(this));
            }
            else if (vm.MenuActionType == MenuActionType.Settings)
            {
                _navigationService.Navigate<SettingsViewModel>();
            }
        }

        public UserProfile UserProfile { get; set; }
        private ICommand _userCommand;

        public ICommand UserCommand
        {
            get
            {
                _userCommand = _userCommand ??
                               new MvxCommand<MenuItemViewModel>(DoUser);
                return _userCommand;
            }
        }

        public string HubUrl { get; private set; }

        /// <summary>
        /// An item targeting unauthorized users opens login; any other target raises
        /// RightDrawerInteract for the view.
        /// </summary>
        public void DoUser(MenuItemViewModel vm)
        {
            if (vm.Target == MenuTarget.NotAuthorized)
                _navigationService.Navigate<LoginModel>();
            else
            {
                _rightDrawerInteract.Raise();
            }
        }

        /// <summary>
        /// Both branches end by refreshing the menu, the buttons, IsPlayerInfoVisible and HubUrl.
        /// Only the first starts the API, and it is guarded by AppSession.ApiStarted, which
        /// StartApi sets on success.
        /// </summary>
        public override async Task Initialize()
        {
            _log.Info("MainContainerViewModel - Initialize");
            await base.Initialize();

            if (!AppSession.ApiStarted)
            {
                try
                {
                    // Turns the activity indicator on; the finally block turns it off again on
                    // every outcome.
                    _messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
                    // Applied only when the property parses as a boolean; a missing or malformed
                    // value leaves the flag untouched.
                    if (Boolean.TryParse(_reader.GetProperty("app-enablelanguages"), out bool enableLanguages))
                        AppSession.Data.EnableLanguages = enableLanguages;
                    Dictionary<String, System.Globalization.CultureInfo> availableLanguages = null;

                    // Takes a comma-separated list of culture names, e.g. "en,de" gives keys "en"
                    // and "de" mapped to their CultureInfo. A repeated name throws from
                    // Dictionary.Add and an unknown name throws from CultureInfo; both end in the
                    // generic catch.
                    if (!String.IsNullOrEmpty(_reader.GetProperty("app-availablelanguages")))
                    {
                        availableLanguages = new Dictionary<string, System.Globalization.CultureInfo>();
                        foreach (var lang in _reader.GetProperty("app-availablelanguages").Split(','))
                        {
                            availableLanguages.Add(lang, new System.Globalization.CultureInfo(lang));
                        }
                    }

                    // Passes null as the language set when the property is empty.
                    AppSession.Load(_settings, _reader.GetProperty("app-defaultlanguage"), availableLanguages);

                    if (Boolean.TryParse(_reader.GetProperty("app-enablebiometrics"), out bool enableBiometrics))
                        AppSession.Data.EnableBiometrics = enableBiometrics;

                    // The profile is loaded only when the session has a SecureId; otherwise
                    // UserProfile keeps its previous value.
                    if (!String.IsNullOrEmpty(AppSession.Data.SecureId))
                    {
                        UserProfile = _userProfileService.Load(AppSession.Data.SecureId);
                        AppSession.Data.CopyToSession(UserProfile);
                    }

                    // Resumes on the UI thread, where the finally block raises property changes
                    // and view interactions.
                    await StartApi();
                }
                catch (OfflineException offe)
                {
                    // Offline and outage failures become network status messages; only the outage
                    // message carries the URL from the exception.
                    _log.Error(offe, "ApiStart");
                    _messenger.Publish(new NetworkStatusMessage(this,
                        NetworkServiceStatus.Offline, null));
                }
                catch (OutageException oe)
                {
                    _log.Error(oe, "ApiStart");
                    _messenger.Publish(new NetworkStatusMessage(this,
                        NetworkServiceStatus.Outage, oe.Url));
                }

                catch (Exception e)
                {
                    // Any other failure is logged locally and sent to the log service, with no
                    // message shown to the user.
                    _log.Error(e, "ApiStart");
                    _logservice.Error(e);
                }
                finally
                {
                    _messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
                    // Refreshes here only for a restored session; a successful start also
                    // refreshes through OnAppStarted.
                    if (AppSession.IsRestored)
                    {
                        RefreshMenu();
                        _menuButtons.Raise();
                        RaisePropertyChanged(() => IsPlayerInfoVisible);
                        HubUrl = AppSession.Data?.HubUrl;
                    }
                }
            }
            else
            {
                RefreshMenu();
                _menuButtons.Raise();
                RaisePropertyChanged(() => IsPlayerInfoVisible);
                HubUrl = AppSession.Data?.HubUrl;
            }
        }

        /// <summary>
        /// Runs each time the view appears. It reloads the profile, may prompt for subscription,
        /// and consumes a pending notification URL once.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (!String.IsNullOrEmpty(AppSession.Data.SecureId))
            {
                UserProfile = _userProfileService.Load(AppSession.Data.SecureId);
                AppSession.Data.CopyToSession(UserProfile);
            }

            // The prompt is raised only for an authenticated user who has not deferred it and
            // whose loaded profile is not subscribed.
            if (AppSession.IsAuthenticated && !AppSession.SubscribeLater && UserProfile != null && !UserProfile.IsSubscribed)
                _subscribeInteract.Raise();

            _menuButtons.Raise();
            // The flag is cleared before navigating, so a later appearance does not repeat it.
            // ExecuteAsync has already received the URL value, so clearing _url afterwards does
            // not affect this navigation.
            if (_notif)
            {
                _notif = false;
                _log.Info("ViewAppeared - Notif execute");
                GoHomeCommand.ExecuteAsync(_url);
                _url = null;
            }
        }

        /// <summary>
        /// On success, publishing AppStartedMessage runs OnAppStarted in this class, which
        /// refreshes the menu and sets HubUrl from res.Urls.Hub.
        /// </summary>
        private async Task StartApi()
        {
            AppStartResult res = await _manageAppService.AppStart();
            if (res.IsOK())
            {
                // Set before publishing, so handlers and any later Initialize see the API as
                // started.
                AppSession.ApiStarted = true;
                _messenger.Publish(new AppStartedMessage(this, res));
                // Not awaited; the reports stored while the messenger failed are sent again.
                _messengerProxy.SendStoredRequestsAsync();
                if (res.PlayerInfo != null && res.PlayerInfo.IsSignedIn)
                {
                    _messenger.Publish(new UserSignInMessage(this, res.PlayerInfo.Token));
                }

                // SecureId is added only when player info is present; otherwise the event is
                // logged with an empty property set.
                IDictionary<string, string> properties = new Dictionary<string, string>();
                if (res.PlayerInfo != null)
                    properties.Add("SecureId", res.PlayerInfo.SecureId);
                _logservice.LogEvent("Apicall - AppStart", properties);
            }
            else
            {
                // On failure ApiStarted stays false, so the next Initialize tries StartApi again.
                _messenger.Publish(new ErrorMessage(this, res.Message));
            }
        }


        public override void Prepare()
        {
            _log.Info("MainContainerViewModel - Prepare");
            base.Prepare();
        }

        /// <summary>
        /// A non-null parameter marks a pending notification for ViewAppeared. A null parameter
        /// leaves any earlier pending URL in place.
        /// </summary>
        public override void Prepare(MainContainerViewModelNavParam parameter)
        {
            _log.Info("MainContainerViewModel - Prepare");
            if (parameter != null)
            {
                _notif = true;
                _url = parameter.Url;
                _log.Info("Url> " + _url);
                // Opening the notification reports its message read; not awaited.
                _messengerProxy.MobilePushRead(parameter.RequestId, parameter.IsAnonymous, true);
            }
        }

        /// <summary>
        /// An empty or null url falls back to HubUrl, which only OnAppStarted and Initialize set.
        /// For example, GoHomeAsync(null) before the API has started navigates with a null Url.
        /// </summary>
        private async Task GoHomeAsync(string url)
        {
            if (!String.IsNullOrEmpty(url))
            {
                await _navigationService.Navigate<MainViewModel, MainViewModelNavParam>(
                    new MainViewModelNavParam() { Url = url });
            }
            else
                await _navigationService.Navigate<MainViewModel, MainViewModelNavParam>(
                    new MainViewModelNavParam() { Url = HubUrl });
        }

        /// <summary>
        /// Loads the stored profile, marks it as subscribed and saves it before opening settings;
        /// the subscription prompts read IsSubscribed on the reloaded UserProfile.
        /// </summary>
        private async Task GoToSettingsAsync()
        {
            var up = _userProfileService.Load(AppSession.Data.SecureId);
            up.IsSubscribed = true;
            _userProfileService.Save(up, AppSession.Data.SecureId);
            await _navigationService.Navigate<SettingsViewModel>();
        }

        private async Task NavigateToMenuAsync()
        {
            await _navigationService.Navigate<MenuViewModel>();
        }

        private async Task NavigateToUserPanelAsync()
        {
            await _navigationService.Navigate<UserViewModel>();
        }


        /// <summary>
        /// Session state is restored before the base handling and saved alongside the view model's
        /// own bundle data.
        /// </summary>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            AppSession.ReloadFromBundle(state);
            base.ReloadFromBundle(state);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            AppSession.SaveStateToBundle(bundle);
            base.SaveStateToBundle(bundle);
        }


        /// <summary>
        /// Runs for every AppStartedMessage, including the one StartApi publishes. It then
        /// publishes UserInfoUpdatedMessage and a ChangeUrlMessage carrying the hub URL.
        /// </summary>
        private void OnAppStarted(AppStartedMessage obj)
        {
            RefreshMenu();

            _menuButtons.Raise();

            RaisePropertyChanged(() => IsPlayerInfoVisible);
            _messenger.Publish(new UserInfoUpdatedMessage(this));
            HubUrl = obj.AppStartResult.Urls.Hub;
            _messenger.Publish(new ChangeUrlMessage(HubUrl, this));
        }

        /// <summary>
        /// Exceptions are only logged, so a failing refresh does not reach the publisher.
        /// </summary>
        private void OnUpdate(UserInfoUpdatedMessage obj)
        {
            try
            {
                RaisePropertyChanged(() => UserButton);
                RaisePropertyChanged(() => IsPlayerInfoVisible);
                RaisePropertyChanged(() => NotificationCount);
                RaisePropertyChanged(() => IsNotificationAvailable);

                if (AppSession.IsAuthenticated && !AppSession.SubscribeLater &&
                    UserProfile != null && !UserProfile.IsSubscribed)
                    _subscribeInteract.Raise();
            }
            catch (Exception e)
            {
                _log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Unsubscribing runs on a pool thread so the handler returns at once; a failure shows a
        /// generic error text and is logged. GoHomeAsync(null) then navigates to HubUrl without
        /// being awaited.
        /// </summary>
        private void OnSignOut(UserSignOutMessage obj)
        {
            _menuButtons.Raise();
            Task.Run(() =>
            {
                try
                {
                    _notificationService.UnsubscribeAll();
                }
                catch (Exception e)
                {
                    _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                    _logservice.Error(e);
                }
            });

            GoHomeAsync(null);
        }

        /// <summary>
        /// The profile is reloaded on the calling thread, and EnsureSubscribed then runs on a pool
        /// thread with the same error handling as sign-out.
        /// </summary>
        private void OnSignIn(UserSignInMessage obj)
        {
            if (!String.IsNullOrEmpty(AppSession.Data.SecureId))
            {
                UserProfile = _userProfileService.Load(AppSession.Data.SecureId);
                AppSession.Data.CopyToSession(UserProfile);
            }

            Task.Run(() =>
            {
                try
                {
                    _userProfileService.EnsureSubscribed(AppSession.Data.SecureId);
                }
                catch (Exception e)
                {
                    _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                    _logservice.Error(e);
                }
            }
            );
        }

        /// <summary>
        /// A null menu from the service keeps the current HeaderMenu. Otherwise each DTO is
        /// converted, and items that Create returns null for or that throw are skipped, so one bad
        /// entry does not drop the rest.
        /// </summary>
        private void RefreshMenu()
        {
            IList<NavigationMenuItemDto> headerMenu = _manageAppService.GetHeaderMenu();
            if (headerMenu != null)
            {
                HeaderMenu = new List<MenuItemViewModel>();

                foreach (NavigationMenuItemDto definition in headerMenu)
                {
                    try
                    {
                        var item = MenuItemViewModel.Create(definition);
                        if (item != null)
                            HeaderMenu.Add(item);
                    }
                    catch (Exception e)
                    {
                        _log.Error("Cant create menu item");
                        _log.Error(e.ToString());
                    }
                }
            }
        }
    }
}
