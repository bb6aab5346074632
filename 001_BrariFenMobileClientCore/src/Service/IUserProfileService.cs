/*
 * Per-player storage of UserProfile and topic subscriptions, keyed by secure id. It loads and
 * saves profiles, lists, resets or ensures subscriptions, and subscribes or unsubscribes one
 * topic. A subscribe may carry optional keys, data and expiry.
 */
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.ViewModels.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.Service
{
  public interface IUserProfileService
  {
    IList<SettingsItemViewModel> GetUserNotificationSettings(string secureid);

    IList<Subscription> GetAll(string secureid);

    Task Subscribe(string topic, string secureId, string key1 = null, string key2 = null, string data = null, DateTime? ttl = null);

    Task<IList<Subscription>> EnsureSubscribed(IList<string> topics, string secureId);

    Task Unsubscribe(string topic, string secureId);

    Task EnsureSubscribed(string secureid);

    void ResetSubscriptions(string secureid);

    UserProfile Load(string userid);

    void Save(UserProfile up, string userid);
  }
}
