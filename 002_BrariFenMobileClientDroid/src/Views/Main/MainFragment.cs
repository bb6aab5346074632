using System;
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using Android.Views;
using BrariFen.Mobile.Client.Core.Dto;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewModels.Main;
using BrariFen.Mobile.Client.Droid.Control;
using BrariFen.Mobile.Client.Droid.Platform;
using Fragment = AndroidX.Fragment.App.Fragment;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using BrariFen.Mobile.Client.Core;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.Webkit;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using MvvmCross.WeakSubscription;

namespace BrariFen.Mobile.Client.Droid.Views.Main
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainFrameLayout, AddToBackStack = true)]
    public class MainFragment : BaseFragment<MainViewModel>
    {
        private HybridWebView _webView;
        private WebViewAdapter _webViewAdapter;
        private NativeBridge _jsInterface;
        bool _firstLoad;
        MvxNotifyPropertyChangedEventSubscription token;

        IDisposable _token;
        MvxSubscriptionToken _changeurl;

        LinearLayout _webViewLayout;
        LinearLayout _offlineLayout;

        public static int ID;
        public MainFragment() : base()
        {
            ID++;
        }
        protected override int FragmentLayoutId => Resource.Layout.fragment_main;

        private IMvxInteraction<UserSignInMessage> _interaction;
        public IMvxInteraction<UserSignInMessage> Interaction
        {
            get => _interaction;
            set
            {
                if (_interaction != null) _interaction.Requested -= OnLoginInteractionRequested;
                _interaction = value;
                _interaction.Requested += OnLoginInteractionRequested;
            }
        }

        private IMvxInteraction _orientationChanged;
        public IMvxInteraction OrientationChanged
        {
            get => _orientationChanged;
            set
            {
                if (_orientationChanged != null)
                    _orientationChanged.Requested -= OnOrientationChanged;
                _orientationChanged = value;
                _orientationChanged.Requested += OnOrientationChanged;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            _webViewLayout = view.FindViewById<LinearLayout>(Resource.Id.webViewLayout);
            _offlineLayout = view.FindViewById<LinearLayout>(Resource.Id.offlineLayout);
            _webView = view.FindViewById<HybridWebView>(Resource.Id.hybridWebView);
            _webViewAdapter = new WebViewAdapter(_webView, () =>
            {
                _webView = null;
                _webViewAdapter = null;
            });

            this.ViewModel.WebViewAdapter = _webViewAdapter;
            _webViewAdapter.AttachEventListener(HandleJsCall);
            _webViewAdapter.AttachEventListener(HandleJsGetNotif, HandleJsSetNotif);
            _jsInterface = new NativeBridge(_webViewAdapter);
            _webView.AddJavascriptInterface(_jsInterface, "JSInterface");
            _webView.PageFinished += _webView_PageFinished;

#if DEBUG
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                WebView.SetWebContentsDebuggingEnabled(true);
            }
#endif

            _firstLoad = true;

            token = ViewModel.WeakSubscribe(ViewModelPropertyChanged);

            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            _changeurl = messenger.Subscribe<ChangeUrlMessage>(OnChangeUrl);

            var set = this.CreateBindingSet<MainFragment, MainViewModel>();
            set.Bind(this)
                .For(x => x.OrientationChanged)
                .To(viewModel => viewModel.OrientationChanged)
                .OneWay();
            set.Apply();

            btnReload = view.FindViewById<View>(Resource.Id.btn_reload);

            _token = ViewModel.MessageInteraction.WeakSubscribe((object sender, EventArgs args) =>
            {
                if (ViewModel.ReloadViewInteractType == ReloadViewInteractType.StartReloadProgerss)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        new ProgressButtonReload(btnReload).ButtonActivated();
                    });
                }
                else if (ViewModel.ReloadViewInteractType == ReloadViewInteractType.StopReloadProgress)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        new ProgressButtonReload(btnReload).ButtonFinished();
                    });
                }
            });

            return view;
        }

        public bool CheckIfCanGoBack()
        {
            return _webView.CheckIfCanGoBack();
        }

        public bool GoBack()
        {
            _webView.GoBack();
            return _webView.CheckIfCanGoBack();
        }

        private void HandleJsSetNotif(LiveNotification notification)
        {
            _ = ViewModel.SetNotificationCommand.ExecuteAsync(notification);
        }

        private void HandleJsGetNotif(LiveNotification notification)
        {
            _ = ViewModel.GetNotificationCommand.ExecuteAsync(notification);
        }

        private void HandleJsCall(EventData eventData)
        {
            if (eventData.Data == null)
            {
                return;
            }
            if ("setPlayerData".Equals(eventData.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                var debugPlayerData = JsonConvert.DeserializeObject<PlayerInfoWrapper>(eventData.JsonData);
                var playerData = ((JToken)eventData.Data).ToObject<PlayerInfoWrapper>();

                System.Diagnostics.Debug.WriteLine($"From debug {debugPlayerData?.playerData?.NickName}");
                System.Diagnostics.Debug.WriteLine($"From app {playerData?.playerData?.NickName}");



                ViewModel.OnSetPlayerData(playerData?.playerData);
            }
            else if ("setNotificatios".Equals(eventData.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                var notificationCount = ((JToken)eventData.Data).Value<int>("notificationCount");
                var isNotificationAvailable = ((JToken)eventData.Data).Value<bool>("isNotificationAvailable");

                ViewModel.OnSetNotification(notificationCount, isNotificationAvailable);
            }
            else if ("setPlayerAccounts".Equals(eventData.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                var debugObj = JsonConvert.DeserializeObject<PlayerInfo>(eventData.JsonData);
                var data = ((JToken)eventData.Data).ToObject<PlayerInfo>();
                ViewModel.OnSetAccounts(data?.PrimaryAccount, data?.Accounts);
            }
            else if ("setPlayerBonuses".Equals(eventData.Name, StringComparison.InvariantCultureIgnoreCase))
            {

                var debugObj = JsonConvert.DeserializeObject<PlayerInfo>(eventData.JsonData);
                var data = ((JToken)eventData.Data).ToObject<PlayerInfo>();
                ViewModel.OnSetBonuses(data?.Bonuses, data?.PlayerId);
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _webView.Init();

        }

        private void OnChangeUrl(ChangeUrlMessage message)
        {
            if (string.IsNullOrEmpty(ViewModel.Url))
            {
                ViewModel.Url = message.Url;
            }
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(MainViewModel.Url):
                    if (_webView != null)
                    {
                        _firstLoad = true;

                        _webView.ShowLoadingPage();
                    }

                    break;
                case nameof(MainViewModel.Offline):
                    if (ViewModel.Offline)
                    {
                        _offlineLayout.Visibility = ViewStates.Visible;
                        _webViewLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        _offlineLayout.Visibility = ViewStates.Gone;
                        _webViewLayout.Visibility = ViewStates.Visible;
                    }
                    break;
                default:
                    break;
            }
        }


        private void LoadContent()
        {
            if (string.IsNullOrEmpty(ViewModel.Url)) return;
           
            DefaultRestClientFactory.CopyToCM();
            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _webView?.LoadUrl(ViewModel.Url);
        }

        private void HandleLoadFinished(object sender, EventArgs e)
        {
            if (_firstLoad)
            {
                _firstLoad = false;
                if (_webViewAdapter != null)
                {
                    _webViewAdapter.InitializeView();
                    LoadContent();
                }
            }
            else
            {
                _webViewAdapter?.InitializeView();
            }
        }

        private void _webView_PageFinished(object sender, EventArgs e)
        {
            HandleLoadFinished(sender, e);
        }

        private void OnLoginInteractionRequested(object sender, MvvmCross.Base.MvxValueEventArgs<UserSignInMessage> e)
        {
            System.Console.WriteLine("OnLoginInteractionRequested");
        }
        #region Orientation

        private void OnOrientationChanged(object sender, EventArgs eventArgs)
        {
            if (_webView == null || !_webView.IsFullScreen)
            {
                return;
            }
            var keepFullScreen = _webView.KeepFullScreenOnUrlChange;
            var dispatcher = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>();
            dispatcher.ExecuteOnMainThreadAsync(() =>
            {
                _webView.ChromeClient.FitFullScreenView();
            });
        }

        #endregion

        public override void OnDetach()
        {
            base.OnDetach();
            if (_webViewAdapter != null)
            {
                _webViewAdapter.Stop();
            }
        }
        public override void OnDestroyView()
        {
            _webViewAdapter.RemoveEventListener();
            _webViewAdapter.Stop();
            _webViewAdapter.Close();
            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();
            _webViewAdapter.AttachEventListener(HandleJsCall);
        }
        public override void OnPause()
        {
            base.OnPause();
        }

        public void WebViewPause()
        {
            _webViewAdapter.Pause();
        }

        public void WebViewResume()
        {
            _webViewAdapter.Resume();
        }

        public void WebViewReload()
        {
            _webViewAdapter.Reload();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (_webView != null)
            {
                _webView.SaveState(outState);
            }

        }

        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);
            if (_webView != null)
            {
                _webView.RestoreState(savedInstanceState);
            }
        }

        #region reload button

        View btnReload;

        private void ReleaseWebView()
        {
            _webView = null;
            _webViewAdapter = null;
        }

        private void OnReloadInteraction(object sender, EventArgs args)
        {
            if (ViewModel.ReloadViewInteractType == ReloadViewInteractType.StartReloadProgerss)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    new ProgressButtonReload(btnReload).ButtonActivated();
                });
            }
            else if (ViewModel.ReloadViewInteractType == ReloadViewInteractType.StopReloadProgress)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    new ProgressButtonReload(btnReload).ButtonFinished();
                });
            }
        }

        #endregion
    }

    public class ProgressButtonReload
    {
        ProgressBar _progressBar;
        public ProgressButtonReload(View view)
        {
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.pbr_reload);
        }

        public void ButtonActivated()
        {
            _progressBar.Visibility = ViewStates.Visible;
            _progressBar.Enabled = false;
        }

        public void ButtonFinished()
        {
            _progressBar.Visibility = ViewStates.Gone;
            _progressBar.Enabled = true;
        }
    }
}
