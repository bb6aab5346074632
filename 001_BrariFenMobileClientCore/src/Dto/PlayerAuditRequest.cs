/*
 * Payload for auditing a player action, sent with token and device info.
 */
namespace BrariFen.Mobile.Client.Core.Dto
{
  public class PlayerAuditRequest
  {
    public string PlayerToken { get; set; }
    public string DeviceInfo { get; set; }
    public AuditCode Code { get; set; }
    public string Message { get; set; }
  }
}
