/*
 * Subscribes or unsubscribes single topics, a list of hub topics, or all at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface INotificationService
  {
    Task Subscribe(string topic);

    Task Unsubscribe(string topic);

    void SubscribeHub(IList<string> topics);

    void UnsubscribeAll();
  }
}
