/*
 * Outcome of a sign-out call, reduced to a success flag.
 */
namespace BrariFen.Mobile.Client.Core.Dto
{
  public class SignOutResult
  {
    public bool IsSuccess { get; set; }
  }
}
