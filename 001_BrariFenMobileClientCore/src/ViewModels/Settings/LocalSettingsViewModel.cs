/*
 * Backs a settings screen hosted in a web view and answers the page's notification requests.
 * Prepare copies Url from the navigation parameter; the get command collects stored subscriptions
 * for the current session, and the set command subscribes or unsubscribes one tag inside a
 * TaskSynchronizationScope. Both reply by serializing a response with Newtonsoft.Json and
 * dispatching it as a window CustomEvent through WebViewAdapter, which must be assigned before
 * either command runs.
 */
using BrariFen.Mobile.Client.Core;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Service;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.ViewModels.Settings
{
    public class LocalSettingsModelNavParam
    {
        public string Url { get; set; }
    }
    public class LocalSettingsViewModel : BaseViewModel<LocalSettingsModelNavParam>
    {

        IUserProfileService _userProfileService;
        IMvxNavigationService _navigationService;
        IMvxMessenger _messenger;
        TaskSynchronizationScope _lock = new TaskSynchronizationScope();
        public LocalSettingsViewModel(IMvxNavigationService navigationService,
            IUserProfileService userProfileService, IMvxMessenger messenger)
        {
            SetNotificationCommand = new MvxAsyncCommand<Dto.LiveNotification>(OnSetNotification);
            GetNotificationCommand = new MvxAsyncCommand<Dto.LiveNotification>(OnGetNotification);
            _messenger = messenger;
            _userProfileService = userProfileService;
            _navigationService = navigationService;

        }
        private string _url = null;
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value; RaisePropertyChanged(() => Url);
            }
        }
        public ISettingsWebViewAdapter WebViewAdapter { get; set; }
        public MvxAsyncCommand<Dto.LiveNotification> SetNotificationCommand { private set; get; }
        public MvxAsyncCommand<Dto.LiveNotification> GetNotificationCommand { private set; get; }
        public override void Prepare(LocalSettingsModelNavParam parameter)
        {
            // A null parameter throws here; a null Url is stored as is.
            Url = parameter.Url;
        }

        async Task OnGetNotification(LiveNotification arg)
        {
            var ctx = arg.Context;
            var all = _userProfileService.GetAll(AppSession.SecureId);
            // Key1 must match ignoring case, and an empty or null Key2 in the request matches any
            // stored Key2; a request with Key1 "News" and no Key2 returns every entry whose Key1
            // is "news". A null request Key1 throws.
            var matches = all.Where(x => (arg.Key1.Equals(x.Key1, StringComparison.InvariantCultureIgnoreCase) && (string.IsNullOrEmpty(arg.Key2) || arg.Key2.Equals(x.Key2, StringComparison.InvariantCultureIgnoreCase))));
            var res = LiveGetNotificationResponse.Ok(ctx);
            foreach (var subscription in matches)
            {
                var item = new Dto.LiveNotificationItem();
                item.Tag = subscription.Topic;
                item.Data = subscription.Data;
                res.Notifications.Items.Add(item);
            }
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(new Event<LiveGetNotificationResponse>(res));
            // The JSON is embedded as a script literal and dispatched on window so page listeners
            // receive the matched items.
            var script = "var p = " + json + "; var event = new CustomEvent('easitmapp.xamarin.getNotificationsResponse', p);  window.dispatchEvent(event);";
            WebViewAdapter.CallJavaScript(script);
        }

        private async Task OnSetNotification(Dto.LiveNotification arg)
        {
            // Any exception from the service or the script call is swallowed and replaced by a
            // localized ErrorMessage, so the page receives no response event in that case.
            await _lock.RunAsync(async () =>
            {
                try
                {
                    var ctx = arg.Context;
                    // Subscribing passes keys, data and TTL; unsubscribing needs only the tag and
                    // session id.
                    if (arg.Selected) await _userProfileService.Subscribe(arg.TagValue, AppSession.SecureId, arg.Key1, arg.Key2, arg.Data, arg.TTL);
                    else await _userProfileService.Unsubscribe(arg.TagValue, AppSession.SecureId);
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(new Event<LiveSetNotificationResponse>(LiveSetNotificationResponse.Ok(ctx)));
                    var script = "var event = new CustomEvent('easitmapp.xamarin.setNotificationResponse', " + json + "); window.dispatchEvent(event);";
                    WebViewAdapter.CallJavaScript(script);
                }
                catch (Exception)
                {
                    _messenger.Publish(new ErrorMessage(this, TextSource.GetText(nameof(Resources.Strings.Error_Ooops))));
                }
            });
        }
    }
}
