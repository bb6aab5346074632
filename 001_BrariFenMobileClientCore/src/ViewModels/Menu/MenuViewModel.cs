/*
 * Drives a side-drawer menu: it builds the main and footer menu item lists, shows user, account,
 * bonus and support-contact values, and turns taps into navigation or phone and mail actions. Most
 * getters read shared AppSession.Data again on every access, so the view model holds little state
 * of its own and mostly raises change notifications. Messenger messages for app start, sign-in,
 * sign-out, user info and account updates decide which menus are rebuilt and which bindings are
 * refreshed. A one-second timer keeps the elapsed sign-on clock moving. The account list is
 * rebuilt from session data and merged so each item keeps its expanded state.
 */
namespace BrariFen.Mobile.Client.Core.ViewModels.Menu
{
    using BrariFen.Mobile.Client.Core.Configuration;
    using BrariFen.Mobile.Client.Core.Dto;
    using BrariFen.Mobile.Client.Core.Service;
    using BrariFen.Mobile.Client.Core.ViewModels.Main;
    using BrariFen.Mobile.Client.Core.ViewModels.Settings;

    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.Logging;
    using MvvmCross.Navigation;
    using MvvmCross.Plugin.Messenger;
    using MvvmCross.ViewModels;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;

    /// <summary>
    /// Values shown in the drawer come from AppSession.Data or _manageAppService at read time.
    /// Changing the session alone does not update the view: a matching RaisePropertyChanged must
    /// follow, which is what the message handlers below do.
    /// </summary>
    public class MenuViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IManageAppService _manageAppService;
        private IMvxMessenger _messenger;
        private readonly IMvxLog _log;
        private readonly IPropertyReader _propertyReader;
        /// <summary>
        /// The subscription tokens are kept in fields because MvvmCross messenger subscriptions are
        /// weak by default and end once their token is collected.
        /// </summary>
        private readonly MvxSubscriptionToken _userInfoToken;
        private MvxSubscriptionToken _userAccountToken;
        private readonly MvxSubscriptionToken _userSignInToken;
        private readonly MvxSubscriptionToken _appStartedToken;
        private readonly MvxSubscriptionToken _signoutToken;
        /// <summary>
        /// Started in the constructor and never reconfigured afterwards; it only drives
        /// SignOnTimeFormat refreshes.
        /// </summary>
        private Timer _updateTimer;
        private IPhoneApi _phoneApi;
        private IMailApi _mailApi;
        private ILogService _logservice;

        /// <summary>
        /// Raised before every navigation from the drawer so the view can close the drawer first.
        /// </summary>
        MvxInteraction _closeDrawer = new MvxInteraction();
        /// <summary>
        /// Static, so it is shared by all instances; each constructor call increments it, which
        /// makes it a count of MenuViewModel instances created in the process.
        /// </summary>
        public static int ID;


        /// <summary>
        /// Backing flag only; the public getter also requires authentication.
        /// </summary>
        protected bool _accountDetailOpened = false;
        /// <summary>
        /// Stores the unfiltered menu; filtering happens in the Menu getter.
        /// </summary>
        protected IList<MenuItemViewModel> _menu = new List<MenuItemViewModel>();
        protected IList<MenuItemViewModel> _footer = new List<MenuItemViewModel>();
        private bool _isBonusvisible = true;
        /// <summary>
        /// Stays null until RefreshAccount first runs.
        /// </summary>
        private MvxObservableCollection<AccountViewModel> _accounts;

        public MvxCommand DepositCommand { get; }
        public MvxCommand Paymentcommand { get; }

        /// <summary>
        /// Commands are created first, then the messenger subscriptions, then the timer is started,
        /// so notifications can arrive as soon as construction ends.
        /// </summary>
        public MenuViewModel(
            IMvxNavigationService navigationService,
            IManageAppService manageAppService,
            IMvxMessenger messenger,
            IMvxLog log,
            IPropertyReader propertyReader, 
            IPhoneApi phoneApi,
            IMailApi mailApi,
            ILogService logservice)
        {
            ID++;
            _navigationService = navigationService;
            _manageAppService = manageAppService;
            ShowHomeCommand = new MvxAsyncCommand(NavigateToHomeAsync);
            ShowSettingsCommand = new MvxAsyncCommand(NavigateToSettingsAsync);
            SelectItemCommand = new MvxAsyncCommand<BasicMenuItemViewModel>(OnMenuSelectItem);
            SelectGroupCommand = new MvxAsyncCommand<MenuItemViewModel>(OnMenuSelectGroup);

            SupportPhoneCommand = new MvxAsyncCommand<string>(OnSupportPhone);
            SupportEmailCommand = new MvxAsyncCommand(OnSupportEmail);
            DepositCommand = new MvxCommand(OnDeposit);
            Paymentcommand = new MvxCommand(OnPayment);
            
            _messenger = messenger;
            _log = log;
            _logservice = logservice;
            _propertyReader = propertyReader;
            _userInfoToken = messenger.Subscribe<UserInfoUpdatedMessage>(OnUpdate);
            _userAccountToken = messenger.Subscribe<UserAccountUpdatedMessage>(OnAccountUpdate);
            _userSignInToken = messenger.Subscribe<UserSignInMessage>(OnUserLogin);
            _appStartedToken = messenger.Subscribe<AppStartedMessage>(OnAppStarted);
            _signoutToken = messenger.Subscribe<UserSignOutMessage>(OnSignOut);
            _updateTimer = new System.Timers.Timer();
            // Interval is in milliseconds, so the timer fires once per second and keeps repeating.
            _updateTimer.Interval = 1000;
            _updateTimer.Elapsed += UpdateTimer_Elapsed;
            _updateTimer.Start();
            _phoneApi = phoneApi;
            _mailApi = mailApi;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this notification is not
        /// raised on the UI thread.
        /// </summary>
        private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RaisePropertyChanged(() => SignOnTimeFormat);
        }



        public IMvxInteraction CloseDrawer => _closeDrawer;

        /// <summary>
        /// Reads false whenever the user is signed out, whatever was stored. For example, stored
        /// true while signed out reads false.
        /// </summary>
        public bool AccountDetailOpened
        {
            get
            {
                return _accountDetailOpened &&  IsPlayerInfoVisible;
            }
            set
            {
                _accountDetailOpened = value;
                RaisePropertyChanged(nameof(AccountDetailOpened));
            }
        }

        /// <summary>
        /// The getter filters on each read using the current authentication state. Raising Menu
        /// after sign-in (as OnUserLogin does) therefore shows a different item set without
        /// rebuilding the list.
        /// </summary>
        public IList<MenuItemViewModel> Menu
        {
            get
            {
                return MenuHelper.Filter(_menu, _manageAppService.IsAuthenticated);
            }
            set
            {
                _menu = value;
                RaisePropertyChanged(nameof(Menu));
            }
        }

        public IList<MenuItemViewModel> FooterMenu
        {
            get
            {
                return _footer;
            }
            set
            {
                _footer = value;
                RaisePropertyChanged(nameof(FooterMenu));
            }
        }


        /// <summary>
        /// The setter raises no notification; OnAccountUpdate raises Accounts itself after
        /// RefreshAccount.
        /// </summary>
        public MvxObservableCollection<AccountViewModel> Accounts
        {
            get
            {
                return _accounts;
            }
            set
            {
                _accounts = value;
            }
        }

        public string UserName
        {
            get
            {
                return AppSession.Data.NickName;
            }
        }

        /// <summary>
        /// Returns 0 when there is no primary account, e.g. before any account data arrives.
        /// </summary>
        public decimal Value
        {
            get
            {
                if(AppSession.Data.PrimaryAccount != null)
                    return AppSession.Data.PrimaryAccount.Value;
                return 0;
            }
        }

        public string Currency
        {
            get
            {
                if (AppSession.Data.PrimaryAccount != null)
                    return AppSession.Data.PrimaryAccount.Currency;
                return string.Empty;
            }
        }

        /// <summary>
        /// Shares its source with IsAuthenticated; both are raised separately by the handlers.
        /// </summary>
        public bool IsPlayerInfoVisible => _manageAppService.IsAuthenticated;
        
        public bool IsAuthenticated
        {
            get
            {
                return _manageAppService.IsAuthenticated;
            }
        }

        /// <summary>
        /// Backed by a static session flag that ToggleAcountVisibility flips.
        /// </summary>
        public bool IsAccountVisible => AppSession.IsAccountVisible;


        public bool IsBonusVisible
        {
            get
            {
                return _isBonusvisible;
            }
            set
            {
                _isBonusvisible = value;
                RaisePropertyChanged(nameof(IsBonusVisible));
            }
        }

        public string Version => _propertyReader.GetAppVersion();

        /// <summary>
        /// The pattern match succeeds only for a non-null DateTime. A sign-on 1 h 2 min 5 s ago
        /// gives "01:02:05"; without a sign-on time the fixed text "0:0:0" is returned.
        /// </summary>
        public string SignOnTimeFormat
        {
            get
            {

                if (AppSession.Data.SignOnTime is DateTime signOnTime)
                {
                    var time = DateTime.Now - signOnTime;
                    return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
                }
                return "0:0:0";
            }
        }
        
        /// <summary>
        /// Uses only the first bonus. ValuePercent 25 with ValueText "10 EUR" gives "25% (10 EUR)".
        /// An empty ValueText gives an empty string even when a percent exists.
        /// </summary>
        public string Current
        {
            get
            {

                var firstbonus = AppSession.Data.Bonuses?.FirstOrDefault();
                if (firstbonus != null && !string.IsNullOrEmpty(firstbonus.ValueText))
                {
                    return $"{firstbonus.ValuePercent}% ({firstbonus.ValueText})";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The (int) cast drops any fraction, so 42.9 becomes 42; no bonus gives 0.
        /// </summary>
        public int Percentage
        {
            get
            {

                var firstbonus = AppSession.Data.Bonuses?.FirstOrDefault();
                if (firstbonus != null )
                {
                    return (int)firstbonus.ProgressBarPercent;
                }
                return 0;
            }
        }

        /// <summary>
        /// Like Days and Prize, returns the first bonus's text as stored, which may itself be null,
        /// and returns an empty string only when there is no bonus at all.
        /// </summary>
        public string Total
        {
            get
            {

                var firstbonus = AppSession.Data.Bonuses?.FirstOrDefault() ;
                if (firstbonus != null)
                {
                    return firstbonus.MaxValueText;
                }
                return string.Empty;
            }
        }

        public string Days
        {
            get
            {

                var firstbonus = AppSession.Data.Bonuses?.FirstOrDefault();
                if (firstbonus != null )
                {
                    return firstbonus.RemainingText;
                }
                return string.Empty;
            }
        }

        public string Prize
        {
            get
            {
                var firstbonus = AppSession.Data.Bonuses?.FirstOrDefault();
                if (firstbonus != null )
                {
                    return firstbonus.RewardText;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The stored value is parsed as an absolute URI and only its Host is displayed, while
        /// OnSupportPhone dials the full stored string.
        /// </summary>
        public string SupportPhoneText
        {
            get
            {
                string phone = AppSession.Data.Urls?.SupportPhone;
                if (phone != null)
                {
                    var uri = new Uri(phone);
                    return uri.Host;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Prefixed with ", " so the view can place it directly after SupportPhoneText; empty when
        /// there is no second number.
        /// </summary>
        public string SupportPhone2Text
        {
            get
            {
                string phone = AppSession.Data.Urls?.SupportPhone2;
                if (phone != null)
                {
                    var uri = new Uri(phone);

                    return ", " + uri.Host;
                }
                return string.Empty;
            }
        }

        public string SupportEmailText
        {
            get
            {
                string email = AppSession.Data.Urls?.SupportEmail;
                if (email != null)
                {

                    return email;
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// EmailInfoVisibility and HeaderInfoVisibility are exact opposites, both keyed on whether
        /// a support email exists.
        /// </summary>
        public bool EmailInfoVisibility
        {
            get
            {
                string email = AppSession.Data.Urls?.SupportEmail;
                if (email != null)
                {

                    return true;
                }
                return false;
            }
        }

        public bool HeaderInfoVisibility
        {
            get
            {
                string email = AppSession.Data.Urls?.SupportEmail;
                if (email == null)
                {

                    return true;
                }
                return false;
            }
        }
    

        /// <summary>
        /// Builds the main menu from the app service and the footer from the session footer
        /// definition; OnAppStarted repeats both once session data is available.
        /// </summary>
        public override Task Initialize()
        {
            _log.Info("MenuViewModelV2", "Initialize");
            RefreshMenu();
            FooterMenu = MenuHelper.CreateMenu(AppSession.Data.FooterDefinition, null);
            return base.Initialize();
        }

        private Task NavigateToHomeAsync()
        {
            return _navigationService.Navigate<MainViewModel>();
        }

        /// <summary>
        /// Navigation failures here are logged rather than propagated, unlike NavigateToHomeAsync.
        /// </summary>
        private async Task NavigateToSettingsAsync()
        {
            try
            {
                await _navigationService.Navigate<SettingsViewModel>();
            }
            catch(Exception ex)
            {
                _log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// The tag picks the number: "1" for SupportPhone, "2" for SupportPhone2. Any other tag,
        /// including null, does nothing, and a missing number is skipped silently.
        /// </summary>
        private async Task OnSupportPhone(string tag)
        {
            if ("1".Equals(tag, StringComparison.InvariantCultureIgnoreCase))
            {
                if (AppSession.Data.Urls?.SupportPhone != null)
                    _phoneApi.Call(AppSession.Data.Urls.SupportPhone);
            }

            if ("2".Equals(tag, StringComparison.InvariantCultureIgnoreCase))
            {
                if (AppSession.Data.Urls?.SupportPhone2 != null)
                    _phoneApi.Call(AppSession.Data.Urls.SupportPhone2);
            }
        }

        /// <summary>
        /// The mail is sent to the support address with the other two arguments null; it does
        /// nothing without an address.
        /// </summary>
        private async Task OnSupportEmail()
        {
            if (AppSession.Data.Urls?.SupportEmail != null)
                _mailApi.Send(AppSession.Data.Urls.SupportEmail, null, null);
        }

        /// <summary>
        /// Closes the drawer before running the item. Any failure shows the generic "Error_Ooops"
        /// text and is logged, so the command never faults.
        /// </summary>
        private async Task OnMenuSelectGroup(MenuItemViewModel obj)
        {
            try
            {
                _closeDrawer.Raise();
                await MenuHelper.ExecuteMenu(obj, _navigationService, _manageAppService, _messenger, _phoneApi);
            }
            catch(Exception ex)
            {
                _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                _logservice.Error(ex);
            }
        }

        /// <summary>
        /// Same handling as OnMenuSelectGroup, for single items.
        /// </summary>
        private async Task OnMenuSelectItem(BasicMenuItemViewModel obj)
        {
            try
            {
                _closeDrawer.Raise();
                await MenuHelper.ExecuteMenu(obj, _navigationService, _manageAppService, _messenger, _phoneApi);
            }
            catch (Exception ex)
            {
                _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                _logservice.Error(ex);
            }
        }


        /// <summary>
        /// Support URLs may only be known after start-up, so every property derived from them is
        /// raised here along with the menu rebuild.
        /// </summary>
        private void OnAppStarted(AppStartedMessage obj)
        {
            RefreshMenu();
            FooterMenu = MenuHelper.CreateMenu(AppSession.Data.FooterDefinition, null);
            RaisePropertyChanged(() => SupportPhoneText);
            RaisePropertyChanged(() => SupportPhone2Text);
            RaisePropertyChanged(() => SupportEmailText);
            RaisePropertyChanged(() => HeaderInfoVisibility);
            RaisePropertyChanged(() => EmailInfoVisibility);

        }

        /// <summary>
        /// RefreshAccount replaces the account items, then the bindings for the list and the
        /// primary-account value are refreshed; errors are only logged.
        /// </summary>
        private void OnAccountUpdate(UserAccountUpdatedMessage obj)
        {
            try
            {
                RefreshAccount();

                RaisePropertyChanged(() => Accounts);
                RaisePropertyChanged(() => Value);
                RaisePropertyChanged(() => Currency);
            }
            catch (Exception e)
            {
                _log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Raises every bonus and user property, because all of them re-read AppSession.Data on
        /// access.
        /// </summary>
        private void OnUpdate(UserInfoUpdatedMessage obj)
        {
            try
            {
                RaisePropertyChanged(() => Value);
                RaisePropertyChanged(() => Current);
                RaisePropertyChanged(() => Total);
                RaisePropertyChanged(() => Percentage);
                RaisePropertyChanged(() => Days);
                RaisePropertyChanged(() => Prize);
                RaisePropertyChanged(() => IsAuthenticated);
                RaisePropertyChanged(() => UserName);
            }
            catch (Exception e)
            {
                _log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Menu is raised without being rebuilt; its getter refilters the stored list for the
        /// signed-in state.
        /// </summary>
        public void OnUserLogin(UserSignInMessage loginMessage)
        {
            FooterMenu = MenuHelper.CreateMenu(AppSession.Data.FooterDefinition, null);
            RaisePropertyChanged(() => IsPlayerInfoVisible);

            RaisePropertyChanged(() => Menu);
            RaisePropertyChanged(() => UserName);
        }
        /// <summary>
        /// Accounts are refreshed first, then the detail panel is closed, and finally every binding
        /// is raised at once, since most values change when the user signs out.
        /// </summary>
        public void OnSignOut(UserSignOutMessage sout)
        {
            RefreshAccount();
            AccountDetailOpened = false;
            RaiseAllPropertiesChanged();
        }

        private void OnPayment()
        {
            // Only shown when a Withdraw URL exists, and that is the page opened.
            if (AppSession.Data.Urls?.Withdraw != null)
            {
                // Closes the drawer, then opens MainViewModel with the withdraw URL as its
                // navigation parameter.
                _closeDrawer.Raise();
                _navigationService.Navigate<MainViewModel, MainViewModelNavParam>(new MainViewModelNavParam()
                {
                    Url = AppSession.Data.Urls?.Withdraw
                });
            }
        }

        /// <summary>
        /// Mirrors OnPayment, for the deposit URL.
        /// </summary>
        private void OnDeposit()
        {
            if (AppSession.Data.Urls?.Deposit != null)
            {
                _closeDrawer.Raise();
                _navigationService.Navigate<MainViewModel, MainViewModelNavParam>(new MainViewModelNavParam()
                {
                    Url = AppSession.Data.Urls?.Deposit
                });
            }
        }

        /// <summary>
        /// Public entry with the same error handling as the select commands, but it leaves the
        /// drawer as it is.
        /// </summary>
        public async Task NavigateToMenu(MenuItemViewModel obj)
        {
            try
            {
                await MenuHelper.ExecuteMenu(obj, _navigationService, _manageAppService, _messenger, _phoneApi);
            }
            catch (Exception ex)
            {
                _errorInteract.Raise(TextSource.GetText("Error_Ooops"));
                _logservice.Error(ex);
            }
        }

        /// <summary>
        /// A null menu from the service keeps the previous Menu unchanged.
        /// </summary>
        private void RefreshMenu()
        {
            var menu = _manageAppService.GetAppMenu();
            if (menu != null)
            {
                Menu = MenuHelper.CreateMenu(menu, _log);
            }
        }

        /// <summary>
        /// An empty Accounts collection is created first so DoMerge always has a target. When
        /// session accounts are null, the current items stay. An item whose Create throws is logged
        /// and left out, while the rest are still shown.
        /// </summary>
        private void RefreshAccount()
        {
            var accountGroups = AppSession.Data.Accounts;
            if (Accounts == null)
            {
               Accounts = new MvxObservableCollection<AccountViewModel>();
            }
            if (accountGroups != null)
            {
                MvxObservableCollection<AccountViewModel> updated = new MvxObservableCollection<AccountViewModel>();
                foreach (var accountGroup in accountGroups)
                {
                    try
                    {
                        var account = AccountViewModel.Create(accountGroup);
                        updated.Add(account);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("Cant create account item");
                        _log.Error(ex.ToString());
                    }

                }
                DoMerge(Accounts, updated);
            }
        }

        /// <summary>
        /// Each new item takes Expanded from the old item with the same Title. For example, an
        /// expanded "Main" stays expanded after an update, and new titles keep their default.
        /// SwitchTo then replaces the contents of the same collection instance, so views bound to
        /// Accounts stay attached.
        /// </summary>
        private void DoMerge(MvxObservableCollection<AccountViewModel> accounts, MvxObservableCollection<AccountViewModel> updated)
        {
            foreach (var account in updated.ToArray())
            {
                var match = accounts.FirstOrDefault(x => x.Title.Equals(account.Title));
                if (match != null)
                {
                    account.Expanded = match.Expanded;
                }
            }
            accounts.SwitchTo(updated);	
        }

        /// <summary>
        /// Flips the shared flag, refreshes the local binding and publishes the new state so other
        /// view models can follow it.
        /// </summary>
        public void ToggleAcountVisibility()
        {
            AppSession.IsAccountVisible = !AppSession.IsAccountVisible;
            RaisePropertyChanged(()=>IsAccountVisible);
            _messenger.Publish(new ToggleAccountVisibilityMessage(this, AppSession.IsAccountVisible));
        }

        /// <summary>
        /// Runs OnMenuSelectGroup.
        /// </summary>
        public IMvxAsyncCommand<MenuItemViewModel> SelectGroupCommand { get; private set; }

        // handle any menu  selection
        public IMvxAsyncCommand<BasicMenuItemViewModel> SelectItemCommand { get; private set; }

        /// <summary>
        /// No error handling here; a navigation failure reaches the command.
        /// </summary>
        public IMvxAsyncCommand ShowHomeCommand { get; private set; }

        public IMvxAsyncCommand ShowSettingsCommand { get; private set; }

        /// <summary>
        /// Takes the tag "1" or "2" that OnSupportPhone expects.
        /// </summary>
        public MvxAsyncCommand<string> SupportPhoneCommand { get; set; }

        public MvxAsyncCommand SupportEmailCommand { get; set; }
    }
}
