// MvvmCross replacement, Android side (MvvmCross is not served here): activities and fragments
// that load their view model, run its lifecycle and bind their layouts, and the presenter that
// honours MvxActivityPresentation/MvxFragmentPresentation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>
    /// This attribute has no properties here. The presenter below starts every view without
    /// MvxFragmentPresentation as an activity, whether or not it has this attribute. MvvmCross's
    /// attribute also carries Extras and SharedElements for the start.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentPresentationAttribute : Attribute
    {
        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = 0, bool addToBackStack = false)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ActivityHostViewModelType { get; set; }
        public int FragmentContentId { get; set; }
        public bool AddToBackStack { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidView : IMvxBindingContextOwner
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>What activities and fragments share: view model loading and the lifecycle calls.</summary>
    public static class MvxAndroidViewExtensions
    {
        public const string ViewModelRequestKey = "MvxViewModelRequest";
        const string SavedStateKey = "MvxSavedState";

        /// <summary>
        /// A view's view model is found only through a MvxAppCompatActivity&lt;T&gt; or
        /// MvxFragment&lt;T&gt; base type. MvvmCross also matches views through IMvxView&lt;T&gt;
        /// and by naming.
        /// </summary>
        public static Type ViewModelTypeOf(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
                if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(AppCompat.MvxAppCompatActivity<>) || type.GetGenericTypeDefinition() == typeof(MvxFragment<>)))
                    return type.GetGenericArguments()[0];
            return null;
        }

        public static void EnsureSetup(Context context) => MvxAndroidSetupSingleton.EnsureSingletonAvailable(context).EnsureInitialized();

        /// <summary>The view model handed over by navigation, else the cached one, else a new one with the saved state.</summary>
        public static IMvxViewModel LoadViewModel(Type viewType, Intent intent, Bundle savedState)
        {
            var presenter = Mvx.IoCProvider.Resolve<IMvxViewPresenter>() as Presenters.MvxAndroidViewPresenter;
            var viewModel = presenter?.TakePending(intent?.GetStringExtra(ViewModelRequestKey));
            if (viewModel == null && savedState != null && Mvx.IoCProvider.TryResolve<IMvxSingleViewModelCache>(out var cache))
                viewModel = cache.GetAndClear(savedState);
            if (viewModel == null)
            {
                MvxBundle state = null;
                var json = savedState?.GetString(SavedStateKey);
                if (json != null)
                    state = new MvxBundle(Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(json));
                viewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(ViewModelTypeOf(viewType), null, state);
            }
            return viewModel;
        }

        public static void SaveViewModel(IMvxViewModel viewModel, Bundle outState)
        {
            if (viewModel == null)
                return;
            var state = new MvxBundle();
            viewModel.SaveState(state);
            outState.PutString(SavedStateKey, Newtonsoft.Json.JsonConvert.SerializeObject(state.Data));
            if (Mvx.IoCProvider.TryResolve<IMvxSingleViewModelCache>(out var cache))
                cache.Cache(viewModel, outState);
        }

        /// <summary>The app start runs once, from the first activity that comes up, and again after the last one finished.</summary>
        public static void EnsureAppStarted()
        {
            if (Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var appStart) && !appStart.IsStarted)
                Forget(appStart.StartAsync());
        }

        static async void Forget(Task task)
        {
            try { await task; }
            catch (Exception ex) { Console.WriteLine($"mvx Error: app start failed: {ex}"); }
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.AppCompat
{
    public abstract class MvxAppCompatActivity : AppCompatActivity, IMvxAndroidView
    {
        protected MvxAppCompatActivity() { }

        public IMvxBindingContext BindingContext { get; set; }

        public IMvxViewModel ViewModel
        {
            get => BindingContext?.DataContext as IMvxViewModel;
            set => BindingContext.DataContext = value;
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => ((IMvxAndroidBindingContext)BindingContext).BindingInflate(resourceId, viewGroup);

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidViewExtensions.EnsureSetup(ApplicationContext ?? this);
            (Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>() as MvxAndroidCurrentTopActivity)?.OnCreated(this);
            BindingContext = new MvxAndroidBindingContext(this, MvxAndroidViewExtensions.LoadViewModel(GetType(), Intent, bundle));
            base.OnCreate(bundle);
            ViewModel?.ViewCreated();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Intent = intent;
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            (Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>() as MvxAndroidCurrentTopActivity)?.OnResumed(this);
            ViewModel?.ViewAppeared();
            (Mvx.IoCProvider.Resolve<IMvxViewPresenter>() as Presenters.MvxAndroidViewPresenter)?.OnHostReady(this);
            MvxAndroidViewExtensions.EnsureAppStarted();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            MvxAndroidViewExtensions.SaveViewModel(ViewModel, outState);
        }

        protected override void OnDestroy()
        {
            ViewModel?.ViewDestroy(IsFinishing);
            var activities = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            (activities as MvxAndroidCurrentTopActivity)?.OnDestroyed(this);
            if (IsFinishing && activities.Activity == null && Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var appStart))
                appStart.ResetStart();
            BindingContext?.ClearAllBindings();
            base.OnDestroy();
        }
    }

    public abstract class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    public abstract class MvxFragment : Fragment, IMvxAndroidView
    {
        public IMvxBindingContext BindingContext { get; set; }

        public IMvxViewModel ViewModel
        {
            get => BindingContext?.DataContext as IMvxViewModel;
            set
            {
                if (BindingContext == null)
                    BindingContext = new MvxAndroidBindingContext(Activity ?? global::Android.App.Application.Context, value);
                else
                    BindingContext.DataContext = value;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ViewModel == null)
                ViewModel = MvxAndroidViewExtensions.LoadViewModel(GetType(), null, savedInstanceState);
            ViewModel?.ViewCreated();
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            MvxAndroidViewExtensions.SaveViewModel(ViewModel, outState);
        }

        public override void OnDestroy()
        {
            ViewModel?.ViewDestroy(true);
            BindingContext?.ClearAllBindings();
            base.OnDestroy();
        }
    }

    public abstract class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    using MvvmCross.Platforms.Android.Views;

    /// <summary>
    /// Shows a view model's activity by starting it with an intent, or its fragment in the container
    /// of its host activity (starting the host first when it is not on top).
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxViewPresenter
    {
        readonly List<Assembly> _viewAssemblies;
        readonly Dictionary<string, IMvxViewModel> _pending = new Dictionary<string, IMvxViewModel>();
        readonly List<KeyValuePair<Type, IMvxViewModel>> _pendingFragments = new List<KeyValuePair<Type, IMvxViewModel>>();

        public MvxAndroidViewPresenter(List<Assembly> viewAssemblies) { _viewAssemblies = viewAssemblies; }

        Activity TopActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        /// <summary>
        /// Each call scans every type of the view assemblies for the first concrete view of this
        /// view-model type, and throws when there is none. MvvmCross builds its view-to-view-model
        /// lookup once during setup.
        /// </summary>
        public Type ViewTypeFor(Type viewModelType)
        {
            return _viewAssemblies.SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => !t.IsAbstract && MvxAndroidViewExtensions.ViewModelTypeOf(t) == viewModelType)
                ?? throw new InvalidOperationException($"No view for {viewModelType.Name}");
        }

        public IMvxViewModel TakePending(string key)
        {
            if (key == null)
                return null;
            lock (_pending)
            {
                _pending.TryGetValue(key, out var viewModel);
                _pending.Remove(key);
                return viewModel;
            }
        }

        /// <summary>
        /// Only two cases are handled here: a fragment placed in its host activity's container, or
        /// an activity. MvvmCross's presenter also has dialog, nested-fragment and view-pager
        /// presentations.
        /// </summary>
        public Task<bool> Show(IMvxViewModel viewModel)
        {
            var viewType = ViewTypeFor(viewModel.GetType());
            var attribute = viewType.GetCustomAttribute<MvxFragmentPresentationAttribute>();
            if (attribute == null)
            {
                ShowActivity(viewType, viewModel);
                return Task.FromResult(true);
            }
            var host = TopActivity;
            if (host is IMvxAndroidView hostView && attribute.ActivityHostViewModelType.IsInstanceOfType(hostView.ViewModel))
            {
                ShowFragment((AppCompatActivity)host, viewType, viewModel, attribute);
                return Task.FromResult(true);
            }
            // The host activity is brought back (or started) and shows the fragment once it is up.
            lock (_pendingFragments)
                _pendingFragments.Add(new KeyValuePair<Type, IMvxViewModel>(viewType, viewModel));
            var context = (Context)host ?? global::Android.App.Application.Context;
            var intent = new Intent(context, ViewTypeFor(attribute.ActivityHostViewModelType));
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            context.StartActivity(intent);
            return Task.FromResult(true);
        }

        void ShowActivity(Type viewType, IMvxViewModel viewModel)
        {
            var key = Guid.NewGuid().ToString();
            lock (_pending) _pending[key] = viewModel;
            var context = (Context)TopActivity ?? global::Android.App.Application.Context;
            var intent = new Intent(context, viewType);
            intent.PutExtra(MvxAndroidViewExtensions.ViewModelRequestKey, key);
            if (TopActivity == null)
                intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }

        void ShowFragment(AppCompatActivity host, Type viewType, IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute)
        {
            var fragment = (MvvmCross.Platforms.Android.Views.Fragments.MvxFragment)Activator.CreateInstance(viewType);
            fragment.ViewModel = viewModel;
            var transaction = host.SupportFragmentManager.BeginTransaction().Replace(attribute.FragmentContentId, fragment, viewType.Name);
            if (attribute.AddToBackStack)
                transaction.AddToBackStack(viewType.Name);
            transaction.Commit();
        }

        /// <summary>A host activity that has come up shows the fragments that waited for it.</summary>
        public void OnHostReady(AppCompatActivity host)
        {
            List<KeyValuePair<Type, IMvxViewModel>> ready;
            lock (_pendingFragments)
            {
                ready = _pendingFragments.Where(p => p.Key.GetCustomAttribute<MvxFragmentPresentationAttribute>().ActivityHostViewModelType.IsInstanceOfType((host as IMvxAndroidView)?.ViewModel)).ToList();
                ready.ForEach(p => _pendingFragments.Remove(p));
            }
            foreach (var pair in ready)
                ShowFragment(host, pair.Key, pair.Value, pair.Key.GetCustomAttribute<MvxFragmentPresentationAttribute>());
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            var activity = TopActivity;
            if (activity is IMvxAndroidView view && view.ViewModel == viewModel)
            {
                activity.Finish();
                return Task.FromResult(true);
            }
            if (activity is AppCompatActivity host)
            {
                var fragment = host.SupportFragmentManager.Fragments.OfType<MvvmCross.Platforms.Android.Views.Fragments.MvxFragment>().FirstOrDefault(f => f.ViewModel == viewModel);
                if (fragment != null)
                {
                    host.SupportFragmentManager.BeginTransaction().Remove(fragment).Commit();
                    return Task.FromResult(true);
                }
            }
            return Task.FromResult(false);
        }
    }
}
