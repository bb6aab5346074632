/*
 * Enums for login screen interactions, reload progress, and the chosen login method: permanent,
 * required each time, or biometric.
 */
namespace BrariFen.Mobile.Client.Core.ViewModels.Main
{
  public enum LoginViewInteractType
  {
    LoginError,
    StartLoginProgerss,
    StopLoginProgerss,
    StartSendCodeProgerss,
    StopSendCodeProgerss,
    WaitForTwoFactorCode,
    ResendTwoFactorCode,
    TwoFactorCodeExpired,
    BackToLogin    
  }

  public enum ReloadViewInteractType
  {
    StartReloadProgerss,
    StopReloadProgress
  }

  public enum LoginMethod
  {
    Permanentlogin,
    Requirelogin,
    Biometriclogin
  }
}
