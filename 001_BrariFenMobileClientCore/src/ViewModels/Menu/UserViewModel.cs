using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core.ViewModels.Menu
{
    /// <summary>
    /// The user panel: the menu's accounts, bonuses and player menu, in a panel that opens and closes.
    /// </summary>
    public class UserViewModel : MenuViewModel
    {
        bool _isFragmentVisible;

        public UserViewModel(IMvxNavigationService navigationService, IManageAppService manageUserService, IMvxMessenger messenger, IMvxLog log,
            IPropertyReader propertyReader, IPhoneApi phoneApi, IMailApi mailApi, ILogService logservice)
            : base(navigationService, manageUserService, messenger, log, propertyReader, phoneApi, mailApi, logservice)
        {
        }

        public bool IsFragmentVisible
        {
            get => _isFragmentVisible;
            set { _isFragmentVisible = value; RaisePropertyChanged(nameof(IsFragmentVisible)); }
        }
    }
}
