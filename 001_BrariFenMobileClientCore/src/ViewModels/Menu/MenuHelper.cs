/*
 * Turns server item definitions into menu view models, filters them by sign-in state, and
 * dispatches a tapped item by its action type to navigation, sign-out, a published message, or the
 * phone and mail APIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using BrariFen.Mobile.Client.Core.ViewModels.Settings;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace BrariFen.Mobile.Client.Core.ViewModels.Menu
{
    public static class MenuHelper
    {
        /// <summary>
        /// Keeps the items shown in the given sign-in state: Both always, Authorized only signed in,
        /// NotAuthorized only signed out.
        /// </summary>
        public static IList<MenuItemViewModel> Filter(IList<MenuItemViewModel> items, bool isAuthenticated)
        {
            // A null list gives an empty one, so the result can be bound directly.
            if (items == null)
                return new List<MenuItemViewModel>();
            // Example: items targeted Both, Authorized and NotAuthorized give Both and Authorized
            // when signed in, and Both and NotAuthorized when signed out. The result is a new
            // list, and the input is untouched.
            return items.Where(x => x.Target == MenuTarget.Both
                || (isAuthenticated ? x.Target == MenuTarget.Authorized : x.Target == MenuTarget.NotAuthorized)).ToList();
        }

        /// <summary>
        /// Builds the menu from its definitions; an item that can't be built is logged and left out.
        /// </summary>
        public static IList<MenuItemViewModel> CreateMenu(IList<NavigationMenuItemDto> definitions, IMvxLog log)
        {
            var menu = new List<MenuItemViewModel>();
            // Null definitions give an empty menu. The try sits inside the loop, so a failing
            // definition costs only its own item.
            foreach (var definition in definitions ?? new List<NavigationMenuItemDto>())
            {
                try
                {
                    var item = MenuItemViewModel.Create(definition);
                    // Create returns null for a null definition, which is skipped without logging.
                    if (item != null)
                        menu.Add(item);
                }
                catch (Exception ex)
                {
                    // When log is null, both lines are skipped and the failure goes unrecorded.
                    log?.Error("Cant create menu item");
                    log?.Error(ex.ToString());
                }
            }
            return menu;
        }

        /// <summary>
        /// Runs the item's action.
        /// </summary>
        public static async Task ExecuteMenu(BasicMenuItemViewModel item, IMvxNavigationService navigationService, IManageAppService manageAppService, IMvxMessenger messenger, IPhoneApi phoneApi)
        {
            // Action types without a case do nothing.
            switch (item.MenuActionType)
            {
                case MenuActionType.BrowserNavigate:
                    await navigationService.Navigate<MainViewModel, MainViewModelNavParam>(new MainViewModelNavParam() { Url = item.Url });
                    break;
                case MenuActionType.SignIn:
                    await navigationService.Navigate<LoginModel>();
                    break;
                case MenuActionType.SignOut:
                    await manageAppService.SignOut();
                    break;
                case MenuActionType.Messages:
                    // Navigates nowhere; it publishes the tapped item for a subscriber to act on.
                    messenger.Publish(new ToggleNotificationMessage(item));
                    break;
                case MenuActionType.InfoPhone:
                    // Phone and email act only when the session's urls and that contact are
                    // present; otherwise the tap does nothing.
                    if (AppSession.Data.Urls?.SupportPhone != null)
                        phoneApi.Call(AppSession.Data.Urls.SupportPhone);
                    break;
                case MenuActionType.InfoEmail:
                    if (AppSession.Data.Urls?.SupportEmail != null)
                        Mvx.IoCProvider.Resolve<IMailApi>().Send(AppSession.Data.Urls.SupportEmail, null, null);
                    break;
                case MenuActionType.Settings:
                    await navigationService.Navigate<SettingsViewModel>();
                    break;
                case MenuActionType.AppSettings:
                    await navigationService.Navigate<AppSettingsViewModel>();
                    break;
                case MenuActionType.Diagnostic:
                    await navigationService.Navigate<DebugViewModel>();
                    break;
            }
        }
    }
}
