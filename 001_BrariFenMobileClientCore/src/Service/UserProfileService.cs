/*
 * Stores one subscription profile per user as JSON in the settings store and keeps the
 * notification service in step with it. Load and Save form the storage pair. Subscribe,
 * Unsubscribe and the topic-list EnsureSubscribed change the profile's list, call Notification per
 * topic, give the hub the full flattened topic list, and then save. GetUserNotificationSettings
 * joins the stored topics with AppSession.Data.Notifications to build checked settings items.
 */
using Cheesebaron.MvxPlugins.Settings;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.ViewModels.Settings;
using MvvmCross.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace BrariFen.Mobile.Client.Core.Service
{
    // subscription userprofilu
    public class UserProfileService : IUserProfileService
    {
        readonly IMvxLog _mvxlog;

        public ISettings Settings { get; }
        public INotificationService Notification { get; }

        public ILogService Log { get; set; }

        public UserProfileService(
            ISettings settings,
            INotificationService notificationService,
            ILogService logService,
            IMvxLog mvxlog)
        {
            Settings = settings;
            Notification = notificationService;
            Log = logService;
            _mvxlog  = mvxlog;
        }

        public IList<SettingsItemViewModel> GetUserNotificationSettings(string secureid)
        {
            // AppSession.Data must already be loaded; a null Data or Notifications throws here.
            var notificationGroups = AppSession.Data.Notifications;
            var res = new List<SettingsItemViewModel>();

            UserProfile profile = Load(secureid);

            foreach (var item in notificationGroups)
            {
                var group = new SettingsItemViewModel();
                group.Title = item.Name;
                res.Add(group);
                foreach (var child in item.Items)
                {
                    // Internal items never appear in the settings list, whatever the profile
                    // holds.
                    if (child.IsInternal)
                    {
                        continue;
                    }
                    var settingsItem = SettingsItemViewModel.Create(child.Title, child.Description, child.Icon, child.Topic, child.Url);
                    // The topic match ignores case, so a stored "News" checks an item with topic
                    // "news".
                    if (profile.HasSubscription && profile.Subscriptions.Any(x => x.Topic.Equals(settingsItem.Topic, StringComparison.InvariantCultureIgnoreCase)))
                        settingsItem.SetChecked();
                    group.Childs.Add(settingsItem);
                }
            }
            // Keeps only groups whose HasChilds is true; a group made up only of internal items
            // gets no children above.
            res = res.Where(x => x.HasChilds).ToList();
            return res;
        }

        public IList<Subscription> GetAll(string secureid)
        {
            var up = Load(secureid);
            // A missing list comes back as a new empty list that is not stored.
            return up.Subscriptions ?? new List<Subscription>();
        }

        public async Task Subscribe(string topic, string secureId, string key1 = null, string key2 = null, string data = null, DateTime? ttl = null)
        {
           
            _mvxlog.Info("Subscribe {0}", topic);

            var up = Load(secureId);


            _mvxlog.Info("Subscribe Loaded {0}", topic);
            // Without a profile, a fresh one is used.
            if (up == null)
            {
                up = new UserProfile(secureId);
                up.IsSubscribed = true;
            }

            if (up.Subscriptions == null)
                up.Subscriptions = new List<Subscription>();

            // A topic already present in any letter case returns early, without contacting the
            // notification service or saving.
            if (up.Subscriptions.Any(x => x.Topic.Equals(topic, StringComparison.InvariantCultureIgnoreCase)))
                return;

            var s = new Subscription(topic);
            s.Key1 = key1;
            s.Key2 = key2;
            s.Data = data;
            // Without a ttl the entry lives 1000 days from now, and Save drops it once that moment
            // passes.
            s.TTL = ttl ?? DateTime.Now.AddDays(1000);
            try
            {
                // The subscription is added in memory before the remote calls. Save comes last, so
                // if any call throws, the stored profile stays unchanged.
                up.Subscriptions.Add(s);
                foreach (var subtopic in s.GetTopics())
                {
                    await Notification.Subscribe(subtopic);
                }
                // After the per-topic calls, the hub is given every topic of every subscription,
                // not just the new ones.
                Notification.SubscribeHub(up.Subscriptions.SelectMany(x=>x.GetTopics()).ToList());
                    Save(up, secureId);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            _mvxlog.Info("Subscribe Finished {0}", topic);
        }

        public async Task Unsubscribe(string topic, string secureId)
        {
            _mvxlog.Info("Unsubscribe {0}", topic);

            var up = Load(secureId);

            _mvxlog.Info("Unsubscribe loaded {0}", topic);
            if (up == null)
            {
                up = new UserProfile(secureId);
                up.IsSubscribed = true;
            }

            if (up.Subscriptions == null)
                up.Subscriptions = new List<Subscription>();

            if (!up.Subscriptions.Any(x => x.Topic.Equals(topic, StringComparison.InvariantCultureIgnoreCase)))
                return;

            try
            {
                var s = new Subscription(topic);
                // List.Remove matches using Subscription's Equals. Which stored entry is removed
                // therefore depends on how that type compares a fresh instance built from the
                // topic alone.
                up.Subscriptions.Remove(s);
                foreach (var subtopic in s.GetTopics())
                {
                    await Notification.Unsubscribe(subtopic);
                }
                // The hub receives the topics that remain after removal.
                Notification.SubscribeHub(up.Subscriptions.SelectMany(x => x.GetTopics()).ToList());
                Save(up, secureId);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            _mvxlog.Info("Unsubscribe Finished {0}", topic);
        }

        /// <summary>
        /// Re-sends every stored topic to the notification service and the hub without changing or
        /// saving the profile. Nothing happens when the profile has no subscription.
        /// </summary>
        public async Task EnsureSubscribed(string secureid)
        {
            var profile = this.Load(secureid);
            if (profile !=null && profile.HasSubscription)
            {
                foreach (var topic in profile.Subscriptions.SelectMany(x=>x.GetTopics())){
                    await Notification.Subscribe(topic);
                }
                Notification.SubscribeHub(profile.Subscriptions.SelectMany(x => x.GetTopics()).ToList());
            }
        }

        public async Task<IList<Subscription>> EnsureSubscribed(IList<string> topics, string secureId)
        {

            var up = Load(secureId);

            _mvxlog.Info("Subscribe Loaded {0}", secureId);
            if (up == null)
            {
                up = new UserProfile(secureId);
                up.IsSubscribed = true;
            }

            if (up.Subscriptions == null)
                up.Subscriptions = new List<Subscription>();

            foreach(var topic in topics)
            {

                var s = new Subscription(topic);
                try
                {
                    // A topic already produced by an existing subscription's GetTopics adds
                    // nothing, but Notification.Subscribe still runs for it.
                    if (!up.Subscriptions.Any(x => x.GetTopics().Contains(topic)))
                    {
                        up.Subscriptions.Add(s);
                    }
                    await Notification.Subscribe(topic);
                    Notification.SubscribeHub(up.Subscriptions.SelectMany(x => x.GetTopics()).ToList());
                    // Saving after every topic means a failure partway is partly kept. For topics
                    // a, b and c, an exception at c leaves a and b stored before it propagates.
                    Save(up, secureId);
                }
                catch (Exception ex)
                {
                    _mvxlog.Error(ex.ToString());
                    throw ex;
                }
            }
            _mvxlog.Info("EnsureSubscribe Finished ");

            // Save reassigns up.Subscriptions to its pruned copy, so the list returned is the
            // pruned one.
            return up.Subscriptions;
        }

        public void ResetSubscriptions(string secureid)
        {
            var subs = new List<Subscription>();
            var up = Load(secureid);
            // The empty list is saved before UnsubscribeAll runs, so local state is cleared even
            // if that call fails.
            up.Subscriptions = subs;
            Save(up, secureid);
            Notification.UnsubscribeAll();
        }

        /// <summary>
        /// A null profile is ignored. Pruning changes the passed profile in place: it removes
        /// entries with empty topics, then entries whose TTL has passed (a null TTL is kept), then
        /// duplicates by Subscription's own equality.
        /// </summary>
        public void Save(UserProfile up, string userid)
        {
            if (up != null)
            {
                if (up.Subscriptions != null)
                {
                    up.Subscriptions = up.Subscriptions.Where(x => !string.IsNullOrEmpty(x.Topic)).ToList();
                    up.Subscriptions = up.Subscriptions.Where(x => x.TTL == null || x.TTL > DateTime.Now).ToList();
                    up.Subscriptions = up.Subscriptions.Distinct().ToList();
                }
                

                var json = JsonConvert.SerializeObject(up);
                // The key wraps the id in underscores, so id 42 gives "_42_"; Load reads the same
                // key.
                Settings.AddOrUpdateValue(string.Format("_{0}_", userid), json);
            }
        }

        /// <summary>
        /// Returns a new profile when nothing is stored yet, the stored JSON deserialises to null,
        /// or reading it fails (which is logged).
        /// </summary>
        public UserProfile Load(string userid)
        {
            var jsondata = Settings.GetValue<string>(string.Format("_{0}_", userid), null);
            if (jsondata == null)
                return new UserProfile(userid);
            try
            {
                var s = JsonConvert.DeserializeObject<UserProfile>(jsondata);
                return s ?? new UserProfile(userid);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return new UserProfile(userid);
            }
        }
    }
}
