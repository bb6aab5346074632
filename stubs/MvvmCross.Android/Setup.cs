// MvvmCross replacement, Android side (MvvmCross is not served here): the setup steps in
// MvvmCross's order, the Android application that runs them, and the Android globals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Network.Reachability;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }
        Assembly ExecutableAssembly { get; }
        Context ApplicationContext { get; }
    }

    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>Follows the activities' lifecycle to know the one on top.</summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        readonly List<Activity> _activities = new List<Activity>();

        public Activity Activity { get { lock (_activities) return _activities.LastOrDefault(); } }

        public void OnCreated(Activity activity) { lock (_activities) { _activities.Remove(activity); _activities.Add(activity); } }
        public void OnResumed(Activity activity) => OnCreated(activity);
        public void OnDestroyed(Activity activity) { lock (_activities) _activities.Remove(activity); }
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    using MvvmCross.Platforms.Android;

    public abstract class MvxAndroidSetup : IMvxAndroidGlobals
    {
        public Context ApplicationContext { get; private set; }
        public virtual Assembly ExecutableAssembly => GetType().Assembly;
        public string ExecutableNamespace => GetType().Namespace;
        public bool IsInitialized { get; private set; }

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { typeof(global::Android.Views.View).Assembly, GetType().Assembly };

        public void PlatformInitialize(Context applicationContext) => ApplicationContext = applicationContext;

        public void Initialize()
        {
            if (IsInitialized)
                return;
            IsInitialized = true;
            InitializePrimary();
            InitializeSecondary();
            InitializeLastChance();
            // The view-model cache is taken once and kept for the process.
            if (Mvx.IoCProvider.TryResolve<IMvxSingleViewModelCache>(out var cache))
                Mvx.IoCProvider.RegisterSingleton(cache);
        }

        protected abstract IMvxApplication CreateApp();

        public virtual void InitializePrimary()
        {
            var ioc = Mvx.IoCProvider;
            var log = new MvxConsoleLog();
            ioc.RegisterSingleton<IMvxLogProvider>(log);
            ioc.RegisterSingleton<IMvxLog>(log);
            ioc.RegisterSingleton<IMvxAndroidGlobals>(this);
            ioc.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxMainThreadAsyncDispatcher());
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(null, ioc.Resolve<IMvxViewModelLoader>()));
            ioc.RegisterSingleton<IMvxViewPresenter>(new MvxAndroidViewPresenter(AndroidViewAssemblies.Distinct().ToList()));
            ioc.RegisterSingleton<IMvxReachability>(new MvxReachability());
        }

        /// <summary>The plugins the app uses, each with its configuration.</summary>
        protected virtual void LoadPlugins()
        {
            // Only this plugin is loaded, by creating it directly. MvvmCross's setup instead finds
            // the plugins in the app's assemblies and loads them through its plugin manager.
            new Cheesebaron.MvxPlugins.Settings.Plugin().Load(GetPluginConfiguration(typeof(Cheesebaron.MvxPlugins.Settings.Plugin)));
        }

        protected virtual IMvxPluginConfiguration GetPluginConfiguration(Type plugin) => null;

        /// <summary>The plugins, then the app itself.</summary>
        protected virtual void InitializeSecondary()
        {
            LoadPlugins();
            CreateApp().Initialize();
        }

        /// <summary>The binding layer: value converters and target bindings.</summary>
        protected virtual void InitializeLastChance()
        {
            var converters = new MvxValueConverterRegistry();
            FillValueConverters(converters);
            Mvx.IoCProvider.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            // The registry starts empty, and only FillTargetFactories adds to it, which does
            // nothing here. In MvvmCross the Android binding builder first registers the
            // platform's own target bindings for views.
            var targets = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(targets);
            Mvx.IoCProvider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targets);
        }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            // Converters come only from the app class's assembly here. MvvmCross's setup also
            // scans the view-model and view assemblies.
            registry.AddOrOverwriteFrom(Mvx.IoCProvider.Resolve<IMvxApplication>().GetType().Assembly);
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) { }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp()
        {
            var app = new TApplication();
            Mvx.IoCProvider.RegisterSingleton<IMvxApplication>(app);
            return app;
        }
    }

    /// <summary>Creates the app's setup once per process and runs it.</summary>
    public class MvxAndroidSetupSingleton
    {
        static MvxAndroidSetupSingleton _instance;
        static readonly object _lock = new object();
        MvxAndroidSetup _setup;

        /// <summary>The setup type, given by the application class when it starts.</summary>
        public static Type SetupType { get; set; }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    var setupType = SetupType ?? AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
                        .First(t => !t.IsAbstract && typeof(MvxAndroidSetup).IsAssignableFrom(t));
                    var setup = (MvxAndroidSetup)Activator.CreateInstance(setupType);
                    setup.PlatformInitialize(applicationContext.ApplicationContext ?? applicationContext);
                    _instance = new MvxAndroidSetupSingleton { _setup = setup };
                }
                return _instance;
            }
        }

        public void EnsureInitialized()
        {
            lock (_lock) _setup.Initialize();
        }

        /// <summary>A new process: forget the setup and the container.</summary>
        public static void Reset()
        {
            lock (_lock) _instance = null;
            Mvx.ResetIoC();
        }
    }

    public class MvxReachability : IMvxReachability
    {
        public bool IsHostReachable(string host) => Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    using MvvmCross.Platforms.Android.Core;

    public abstract class MvxAndroidApplication : Application
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>The Android application object: runs the app's setup when the process starts.</summary>
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            MvxAndroidSetupSingleton.SetupType = typeof(TMvxAndroidSetup);
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(this).EnsureInitialized();
        }
    }

    public interface IMvxSingleViewModelCache
    {
        void Cache(IMvxViewModel toCache, Bundle bundle);
        IMvxViewModel GetAndClear(Bundle bundle);
    }
}
