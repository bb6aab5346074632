/*
 * Loads the notification settings for the session's secure id on initialization and hooks the
 * change event of each child item. A tap either opens the item's page or flips its check. The flip
 * raises IsChecked, and the handler turns it into a subscribe or unsubscribe call for the item's
 * topic. Only children of the top-level groups are hooked, so top-level items never cause a call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BrariFen.Mobile.Client.Core.ViewModels.Settings
{
    /// <summary>
    /// The notification settings screen: the catalogue's groups with their items checked as
    /// subscribed. Switching an item subscribes or unsubscribes its topic; an item with a page
    /// opens it.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        private readonly IUserProfileService _userProfileService;
        private readonly IMvxNavigationService _navigationService;
        private IList<SettingsItemViewModel> _items = new List<SettingsItemViewModel>();

        public SettingsViewModel(IUserProfileService userProfileService, IMvxNavigationService navigationService)
        {
            _userProfileService = userProfileService;
            _navigationService = navigationService;
            ItemClickCommand = new MvxAsyncCommand<SettingsItemViewModel>(OnItemClick);
        }

        public IList<SettingsItemViewModel> Items
        {
            get => _items;
            set { _items = value; RaisePropertyChanged(() => Items); }
        }

        public IMvxAsyncCommand<SettingsItemViewModel> ItemClickCommand { get; }

        public override Task Initialize()
        {
            // Handlers are attached only after loading, so checks set while the list is being
            // built cause no server calls.
            Items = _userProfileService.GetUserNotificationSettings(AppSession.SecureId);
            foreach (var item in Items.SelectMany(x => x.Childs))
                item.PropertyChanged += OnItemChanged;
            return base.Initialize();
        }

        private async Task OnItemClick(SettingsItemViewModel item)
        {
            // An item with a Url only navigates; its check is left unchanged.
            if (!string.IsNullOrEmpty(item.Url))
                await _navigationService.Navigate<LocalSettingsViewModel, LocalSettingsModelNavParam>(new LocalSettingsModelNavParam { Url = item.Url });
            else
                item.IsChecked = !item.IsChecked;
        }

        /// <summary>
        /// Changes to other properties are ignored; the topic and secure id are read at the moment
        /// of the change.
        /// </summary>
        private async void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (SettingsItemViewModel)sender;
            if (e.PropertyName != nameof(SettingsItemViewModel.IsChecked))
                return;
            if (item.IsChecked)
                await _userProfileService.Subscribe(item.Topic, AppSession.SecureId);
            else
                await _userProfileService.Unsubscribe(item.Topic, AppSession.SecureId);
        }
    }
}
