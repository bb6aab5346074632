/*
 * Keeps the user panel's menu in step with the user menu held by the app service. The menu is
 * built on initialization and rebuilt whenever an AppStartedMessage arrives. Panel visibility is a
 * bound flag that raises a change on each set.
 */
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.ViewModels.Menu
{
    /// <summary>
    /// The user panel: the menu's accounts, bonuses and player menu, in a panel that opens and closes.
    /// </summary>
    public class UserViewModel : MenuViewModel
    {
        readonly IManageAppService _manageAppService;
        readonly IMvxLog _log;
        /// <summary>
        /// MvvmCross messenger subscriptions are weak by default, so the token is kept in a field
        /// to keep the subscription alive for this view model's lifetime.
        /// </summary>
        readonly MvxSubscriptionToken _appStartedToken;
        bool _isFragmentVisible;

        public UserViewModel(IMvxNavigationService navigationService, IManageAppService manageAppService, IMvxMessenger messenger, IMvxLog log,
            IPropertyReader propertyReader, IPhoneApi phoneApi, IMailApi mailApi, ILogService logservice)
            : base(navigationService, manageAppService, messenger, log, propertyReader, phoneApi, mailApi, logservice)
        {
            _manageAppService = manageAppService;
            _log = log;
            _appStartedToken = messenger.Subscribe<AppStartedMessage>(m => RefreshUserMenu());
        }

        /// <summary>
        /// The panel lists the player menu of the start result.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            RefreshUserMenu();
        }

        void RefreshUserMenu()
        {
            var menu = _manageAppService.GetUserMenu();
            // A null menu leaves the previous Menu in place rather than clearing it.
            if (menu != null)
                Menu = MenuHelper.CreateMenu(menu, _log);
        }

        public bool IsFragmentVisible
        {
            get => _isFragmentVisible;
            set { _isFragmentVisible = value; RaisePropertyChanged(nameof(IsFragmentVisible)); }
        }
    }
}
