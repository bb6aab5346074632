/*
 * Session facade for the app. It supplies menus for the app, user and header, and updates player
 * info, accounts, notifications and bonuses. It also runs the auth flow: app start, sign-in,
 * credential check, two-factor code send and resend, token re-sign-in, sign-out and feed fetch.
 * IsAuthenticated reports the session state, while SetLanguage and SetLoginMethod change settings.
 */
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using BrariFen.Mobile.Client.Core.ViewModels.Menu;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface IManageAppService
  {
    bool IsAuthenticated { get; }

    IList<NavigationMenuItemDto> GetAppMenu();

    IList<NavigationMenuItemDto> GetUserMenu();

    IList<NavigationMenuItemDto> GetHeaderMenu();

    void UpdatePlayerInfo(PlayerInfo info);

    void UpdateAccounts(AccountDetailItemDto primaryAccount, List<AccountGroup> accounts);

    void UpdateNotification(int notifications, bool notifAvailable);

    Task<AppStartResult> AppStart(CancellationToken cancellationToken = default);

    Task<SignInResult> SignIn(string username, string password);

    Task<bool> Verify(string username, string password);

    Task<SignInResult> SendAuthenticateCode(string code);

    Task<ResendTwoFactorCodeResult> ResendTwoFactorCode(string username, string password);

    Task<SignInResult> ReSignIn(string token);

    Task<SignOutResult> SignOut();

    Task<GetFeedResult> GetFeed();

    void UpdateBonuses(IList<Bonus> bonuses);

    void SetLanguage(string language);

    void SetLoginMethod(LoginMethod loginMethod);
  }
}
