/*
 * Biometric audit codes and the success flag returned for an audit.
 */
namespace BrariFen.Mobile.Client.Core.Dto
{
  public enum AuditCode
  {
    EnableBiometrics,
    DisableBiometrics
  }

  public class PlayerAuditResult
  {
    public bool IsSuccess { get; set; }
  }
}
