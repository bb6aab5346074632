/*
 * Configures MvvmCross startup for the Android client. InitializePrimary registers services,
 * proxies and helpers in the IoC container and keeps the BundlePropertyReader in a field.
 * InitializeLastChance runs later; it reads app properties from that reader to set the language
 * and biometrics flags, load the saved session and register the text provider. The remaining
 * overrides add widget assemblies for layout inflation, value converters, a custom binding and the
 * settings file name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using Android.Util;
using Cheesebaron.MvxPlugins.Settings;
using BrariFen.Mobile.Client.Core;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Data;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.Service.Guard;
using BrariFen.Mobile.Client.Droid.Assets.Text;
using BrariFen.Mobile.Client.Droid.Common;
using BrariFen.Mobile.Client.Droid.Control;
using BrariFen.Mobile.Client.Droid.Platform;
using BrariFen.Mobile.Client.Droid.Platform.Proxy;
using BrariFen.Mobile.Client.Droid.Views.Helpers;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Plugin;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.UI;
using RestSharp.Authenticators;

namespace BrariFen.Mobile.Client.Droid
{
    public class Setup : MvxAndroidSetup<App>
    {
        /// <summary>
        /// Extends the assemblies MvvmCross searches for view types named in layouts with the
        /// Material, AndroidX and RecyclerView libraries.
        /// </summary>
        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                List<Assembly> androidViewAssemblies = new List<Assembly>(base.AndroidViewAssemblies);
                androidViewAssemblies.Add(typeof(Google.Android.Material.Navigation.NavigationView).Assembly);
                androidViewAssemblies.Add(typeof(AndroidX.CoordinatorLayout.Widget.CoordinatorLayout).Assembly);
                androidViewAssemblies.Add(typeof(Google.Android.Material.FloatingActionButton.FloatingActionButton).Assembly);
                androidViewAssemblies.Add(typeof(AndroidX.AppCompat.Widget.Toolbar).Assembly);
                androidViewAssemblies.Add(typeof(AndroidX.DrawerLayout.Widget.DrawerLayout).Assembly);
                androidViewAssemblies.Add(typeof(AndroidX.ViewPager.Widget.ViewPager).Assembly);
                androidViewAssemblies.Add(typeof(MvvmCross.DroidX.RecyclerView.MvxRecyclerView).Assembly);
                return androidViewAssemblies;
            }
        }

        /// <summary>
        /// Set in InitializePrimary and read in InitializeLastChance, so the latter relies on the
        /// former having run first.
        /// </summary>
        private BundlePropertyReader bp;

        public override void InitializePrimary()
        {
            Log.Info("fabrikam", "InitializePrimary start");
            base.InitializePrimary();
            // Registered as a type rather than a singleton, so a resolve can yield a new factory
            // with its own client cache. The cookie jar inside it stays shared because it is
            // static.
            Mvx.IoCProvider.RegisterType<IRestClientFactory, DefaultRestClientFactory>();
            bp = new BundlePropertyReader();
            // The same reader instance stays in bp for the property lookups in
            // InitializeLastChance.
            Mvx.IoCProvider.RegisterSingleton((IPropertyReader)bp);
            Mvx.IoCProvider.RegisterSingleton((IAuthenticator)new AppAuthenticator());
            Mvx.IoCProvider.RegisterSingleton((IHeaderProvider)new EmptyHeaderProvider());

            Mvx.IoCProvider.RegisterSingleton((IMessengerDatabase)new MessengerDatabase());
            Mvx.IoCProvider.RegisterType<LoginProxy, LoginProxy>();
            Mvx.IoCProvider.RegisterType<ApiProxy, ApiProxy>();
            Mvx.IoCProvider.RegisterType<MessengerProxy, MessengerProxy>();
            Mvx.IoCProvider.RegisterType<OutageProxy, OutageProxy>();
            Mvx.IoCProvider.RegisterType<ResponsibleGamingProxy, ResponsibleGamingProxy>();

            Mvx.IoCProvider.RegisterType<IPhoneApi, PhoneApi>();
            Mvx.IoCProvider.RegisterType<IMailApi, MailApi>();
 
            Mvx.IoCProvider.RegisterType<ICallFilter, CopyCookieCallFilter>();
            Mvx.IoCProvider.RegisterType<INotificationService, NotificationService>();
            Mvx.IoCProvider.RegisterSingleton((IDownloadHelper)new DownloadHelper(1));
            Mvx.IoCProvider.RegisterType<IMvxSingleViewModelCache, OverrideSingleViewModelCache>();
            Mvx.IoCProvider.RegisterType<ICookieHelper, CookieHelper>();
            Mvx.IoCProvider.RegisterType<AppGuard, AppGuard>();
            Mvx.IoCProvider.RegisterType<IDomainFilter, DomainFilter>();
            Mvx.IoCProvider.RegisterType<IRequestInterceptor, RequestInterceptor>();
            // The delegate runs once a value converter registry is registered, then adds the
            // converters MvvmCross finds in this assembly.
            Mvx.IoCProvider.CallbackWhenRegistered<IMvxValueConverterRegistry>(delegate
            {
                Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>().AddOrOverwriteFrom(GetType().GetTypeInfo().Assembly);
            });
            Mvx.IoCProvider.RegisterSingleton((IMvxNativeVisibility)new MvxDroidVisibility());
            // Registers LogService only when nothing is already resolvable for ILogService, so an
            // earlier registration is kept.
            if (!Mvx.IoCProvider.TryResolve<ILogService>(out _))
            {
                Mvx.IoCProvider.RegisterSingleton((ILogService)new LogService());
            }
            Android.Util.Log.Info("Setup", "InitializePrimary end");
        }

        private void Nav_AfterNavigate(object sender, IMvxNavigateEventArgs e)
        {
            // Logs the view model's class name; for example, navigating to a HomeViewModel logs
            // Navigate, View, HomeViewModel.
            Mvx.IoCProvider.Resolve<ILogService>().LogEvent("Navigate", "View", e.ViewModel.GetType().Name);
        }

        protected override void InitializeLastChance()
        {
            Android.Util.Log.Info("Setup", "InitializeLastChance Start");
            base.InitializeLastChance();
            Android.Util.Log.Info("Setup", "InitializeLastChance Crashlytics");
            // Subscribed after base.InitializeLastChance so the navigation service can be
            // resolved; every later navigation is logged through Nav_AfterNavigate.
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().AfterNavigate += Nav_AfterNavigate;
            // A missing or non-boolean property fails TryParse and leaves
            // AppSession.Data.EnableLanguages untouched.
            if (bool.TryParse(bp.GetProperty("app-enablelanguages"), out var enableLanguages))
            {
                AppSession.Data.EnableLanguages = enableLanguages;
            }
            string lang = bp.GetProperty("app-defaultlanguage");
            Dictionary<string, CultureInfo> availableLanguages = null;
            string avaLanguages = bp.GetProperty("app-availablelanguages");
            // With no app-availablelanguages value, null is passed on to AppSession.Load.
            if (!string.IsNullOrEmpty(avaLanguages))
            {
                availableLanguages = new Dictionary<string, CultureInfo>();
                // For example, "en-US,fr-FR" yields the keys en-US and fr-FR. A repeated name
                // makes Dictionary.Add throw, and a name CultureInfo does not recognise throws
                // CultureNotFoundException.
                string[] languages = avaLanguages.Split(',');
                foreach (string item in languages)
                {
                    availableLanguages.Add(item, new CultureInfo(item));
                }
            }
            if (bool.TryParse(bp.GetProperty("app-enablebiometrics"), out bool enableBiometrics))
            {
                AppSession.Data.EnableBiometrics = enableBiometrics;
            }
            // The session is loaded from the settings store only while the API has not started, so
            // an already running session is not reloaded.
            if (!AppSession.ApiStarted)
            {
                AppSession.Load(Mvx.IoCProvider.Resolve<ISettings>(), lang, availableLanguages);
            }
            // A language saved in the session wins; the configured default applies only when none
            // is stored.
            string language = AppSession.Data.Language ?? lang;
            if (!string.IsNullOrEmpty(language))
            {
                // Only the calling thread's UI culture changes; an empty or missing language
                // leaves it as it is.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            }
            _ = bp.GetProperty("ResourceManager");
            // Localised texts come from the Texts resource manager, which resolves strings by the
            // current UI culture.
            Mvx.IoCProvider.RegisterSingleton((IMvxTextProvider)new MvvmResxTextProvider(Texts.ResourceManager));
            Android.Util.Log.Info("Setup", "InitializeLastChance end");
        }

        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            base.FillValueConverters(registry);
            // Binding expressions refer to converters by these names, and AddOrOverwrite replaces
            // any converter already registered under the same name.
            registry.AddOrOverwrite("Language", new MvxLanguageConverter());
            registry.AddOrOverwrite("Currency", new AmountConverter(null));
            registry.AddOrOverwrite("Upper", new UpperConverter());
            registry.AddOrOverwrite("ValueFormat", new ValueFormatConverter(null));
        }
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            // Lets layouts bind ItemBackground on a LinearLayout, which
            // DrawerItemBackgroundBinding handles.
            registry.RegisterFactory(new MvxCustomBindingFactory<global::Android.Widget.LinearLayout>("ItemBackground", (x) => new DrawerItemBackgroundBinding(x)));
        }

        protected override IMvxPluginConfiguration GetPluginConfiguration(Type plugin)
        {
            // The Cheesebaron settings plugin stores its values in a file named APPSession; every
            // other plugin gets the default configuration.
            if (plugin == typeof(Cheesebaron.MvxPlugins.Settings.Plugin))
            {
                return new DroidCheeseSettingsConfiguration { SettingsFileName = "APPSession" };
            }
            return base.GetPluginConfiguration(plugin);
        }
    }
}
