// MvvmCross replacement (MvvmCross is not served here): navigation that loads the view model and
// hands it to a presenter filled in by the platform layer.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(IMvxViewModel viewModel);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Navigation.EventArguments
{
    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
    }

    public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel) { ViewModel = viewModel; }
        public IMvxViewModel ViewModel { get; }
    }
}

namespace MvvmCross.Navigation
{
    using MvvmCross.Navigation.EventArguments;
    using MvvmCross.Presenters;

    public delegate void AfterNavigateEventHandler(object sender, IMvxNavigateEventArgs e);

    public interface IMvxNavigationService
    {
        event AfterNavigateEventHandler AfterNavigate;
        Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        /// <summary>
        /// The navigation cache argument is ignored here, while the MvvmCross service keeps it.
        /// </summary>
        public MvxNavigationService(object navigationCache, IMvxViewModelLoader viewModelLoader)
        {
            ViewModelLoader = viewModelLoader ?? new MvxViewModelLoader();
        }

        public IMvxViewModelLoader ViewModelLoader { get; }

        IMvxViewPresenter Presenter => Mvx.IoCProvider.CanResolve<IMvxViewPresenter>() ? Mvx.IoCProvider.Resolve<IMvxViewPresenter>() : null;

        public event AfterNavigateEventHandler AfterNavigate;

        public Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Navigate(ViewModelLoader.LoadViewModel(viewModelType, null, null), presentationBundle, cancellationToken);

        public Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>
            => Navigate(ViewModelLoader.LoadViewModel(typeof(TViewModel), param, null), presentationBundle, cancellationToken);

        /// <summary>
        /// This stub uses neither the bundle nor the token, while MvvmCross passes the bundle on
        /// with the presentation request.
        /// </summary>
        public async Task Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var presenter = Presenter;
            if (presenter != null)
                await presenter.Show(viewModel);
            AfterNavigate?.Invoke(this, new MvxNavigateEventArgs(viewModel));
        }

        public async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            var presenter = Presenter;
            return presenter != null && await presenter.Close(viewModel);
        }
    }

    public class MvxStringDictionaryNavigationSerializer
    {
    }
}
