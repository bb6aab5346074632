/*
 * Settings for push notifications: endpoint, name, icon, tag value and setup item.
 */
namespace BrariFen.Mobile.Client.Core.Dto
{
  public class PushNotificationConfig
  {
    public string Url { get; set; }

    public string Name { get; set; }

    public string Icon { get; set; }

    public string WinTagValue { get; set; }

    public string SetupUrl { get; set; }

    public string SetupItemName { get; set; }
  }
}
