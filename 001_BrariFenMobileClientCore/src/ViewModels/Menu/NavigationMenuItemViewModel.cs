/*
 * Menu enums: item or separator, action on selection, and whether shown when signed in, signed
 * out, or both.
 */
using BrariFen.Mobile.Client.Core.Dto;

namespace BrariFen.Mobile.Client.Core.ViewModels.Menu
{
  public enum MenuType
  {
    Item,
    Separator
  }

  public enum MenuActionType
  {
    BrowserNavigate,
    SignIn,
    SignOut,
    Messages,
    InfoPhone,
    InfoEmail,
    Settings,
    AppSettings,
    Diagnostic,
    Unknown
  }

  public enum MenuTarget
  {
    Authorized,
    NotAuthorized,
    Both
  }
}
