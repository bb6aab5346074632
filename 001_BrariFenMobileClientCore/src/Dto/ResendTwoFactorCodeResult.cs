/*
 * Outcome of resending a two-factor code: success flag and message.
 */
namespace BrariFen.Mobile.Client.Core.Dto
{
  public class ResendTwoFactorCodeResult
  {
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
  }
}
