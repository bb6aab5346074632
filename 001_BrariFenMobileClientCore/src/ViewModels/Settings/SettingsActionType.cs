/*
 * Settings action kinds with fixed values from zero to three.
 */
namespace BrariFen.Mobile.Client.Core.ViewModels.Settings
{
  public enum SettingsActionType
  {
    Marketing = 0,
    Wins = 1,
    Local = 2,
    Unknown = 3
  }
}
