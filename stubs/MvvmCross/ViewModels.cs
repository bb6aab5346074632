// MvvmCross replacement (MvvmCross is not served here): view models with their lifecycle,
// property change notification, interactions, bundles, the application and the app start.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Stands in for MvvmCross view models, their application and the app start. Property changes
    /// are raised at once on the caller's thread, and SetProperty raises one only when the default
    /// equality comparer sees a new value. MvxViewModelLoader builds a view model through the IoC
    /// container and reloads any saved state. It then calls Start and Prepare, then by reflection
    /// the first public one-argument Prepare whose parameter type accepts a non-null parameter, and
    /// last starts Initialize as InitializeTask, logging and swallowing its exception. MvxAppStart
    /// navigates to the first view model only once until ResetStart, and the collection's bulk
    /// methods fill the list silently, then raise one Reset.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        public virtual Task RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string whichProperty = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

        protected bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }
        public IDictionary<string, string> Data { get; }
    }

    public interface IMvxViewModel : INotifyPropertyChanged
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Init(IMvxBundle parameters);
        void ReloadState(IMvxBundle state);
        void Start();
        void SaveState(IMvxBundle state);
        void Prepare();
        Task Initialize();
        Task InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
        /// <summary>
        /// The bundle is ignored in this stub, while MvvmCross's Init passes it on to
        /// InitFromBundle.
        /// </summary>
        public void Init(IMvxBundle parameters) { }
        public void ReloadState(IMvxBundle state) => ReloadFromBundle(state);
        public virtual void Start() { }
        public void SaveState(IMvxBundle state) => SaveStateToBundle(state);
        protected virtual void SaveStateToBundle(IMvxBundle bundle) { }
        protected virtual void ReloadFromBundle(IMvxBundle state) { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public Task InitializeTask { get; set; }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public sealed class MvxNullViewModel : MvxViewModel
    {
    }

    public interface IMvxInteraction
    {
        event EventHandler Requested;
    }

    public class MvxInteraction : IMvxInteraction
    {
        public event EventHandler Requested;
        public void Raise() => Requested?.Invoke(this, EventArgs.Empty);
    }

    public interface IMvxInteraction<T>
    {
        event EventHandler<MvvmCross.Base.MvxValueEventArgs<T>> Requested;
    }

    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        public event EventHandler<MvvmCross.Base.MvxValueEventArgs<T>> Requested;
        public void Raise(T request) => Requested?.Invoke(this, new MvvmCross.Base.MvxValueEventArgs<T>(request));
    }

    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection() { }
        public MvxObservableCollection(IEnumerable<T> items) : base(items) { }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Items.Add(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>Replaces the whole contents with one change notification.</summary>
        public void SwitchTo(IEnumerable<T> items)
        {
            var list = items.ToList();
            Items.Clear();
            foreach (var item in list)
                Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
        Type AppStartType { get; }
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        public Type AppStartType { get; private set; }

        protected IEnumerable<Type> CreatableTypes() => GetType().Assembly.CreatableTypes();

        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            AppStartType = typeof(TMvxAppStart);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(typeof(IMvxAppStart), typeof(TMvxAppStart));
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>(this, Mvx.IoCProvider.Resolve<IMvxNavigationService>()));
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
        void ResetStart();
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }
        protected IMvxNavigationService NavigationService { get; }
        public bool IsStarted { get; private set; }

        public async Task StartAsync(object hint = null)
        {
            if (IsStarted)
                return;
            IsStarted = true;
            await NavigateToFirstViewModel(hint);
        }

        public void ResetStart() => IsStarted = false;

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService) : base(application, navigationService) { }
        protected override Task NavigateToFirstViewModel(object hint = null) => NavigationService.Navigate(typeof(TViewModel));
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(Type viewModelType, object parameter, IMvxBundle savedState);
    }

    /// <summary>Builds a view model through the container and runs its start-up calls.</summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public MvxViewModelLoader(object locatorCollection = null) { }

        public IMvxViewModel LoadViewModel(Type viewModelType, object parameter, IMvxBundle savedState)
        {
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            if (savedState != null)
                viewModel.ReloadState(savedState);
            viewModel.Start();
            viewModel.Prepare();
            if (parameter != null)
            {
                var prepare = viewModelType.GetMethods().FirstOrDefault(m => m.Name == "Prepare" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(parameter));
                prepare?.Invoke(viewModel, new[] { parameter });
            }
            viewModel.InitializeTask = RunInitialize(viewModel);
            return viewModel;
        }

        static async Task RunInitialize(IMvxViewModel viewModel)
        {
            try
            {
                await viewModel.Initialize();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"mvx Error: {viewModel.GetType().Name}.Initialize failed: {ex}");
            }
        }
    }

    public class MvxViewModelViewTypeFinder
    {
        public MvxViewModelViewTypeFinder(object a, object b) { }
    }

    public class MvxViewModelViewLookupBuilder
    {
    }

    public class MvxChildViewModelCache
    {
    }
}
