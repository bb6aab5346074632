/*
 * Request body carrying the player token to sign out.
 */
namespace BrariFen.Mobile.Client.Core.Dto
{
  public class SignOutRequest
  {
    public string PlayerToken { get; set; }
  }
}
