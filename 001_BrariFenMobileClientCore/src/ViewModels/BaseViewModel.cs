/*
 * Base view models for the app's MvvmCross screens. BaseViewModel supplies a text source for
 * localized strings, an Offline flag that raises change notifications, an error interaction views
 * can subscribe to, and a BackCommand that closes the view model through the navigation service.
 * Generic variants add an abstract Prepare for a navigation parameter and, for screens that return
 * a result, cancel a still-pending result when the view is destroyed.
 */
using BrariFen.Mobile.Client.Core.Dto;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using System;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core.ViewModels
{
    public abstract class BaseViewModel : MvxViewModel
    {
        public IMvxLanguageBinder TextSource => new MvxLanguageBinder("", "");
        private bool _offline = false;
        public bool Offline { get { return _offline; } set { _offline = value; RaisePropertyChanged(() => Offline); } }

        public IMvxInteraction<string> ErrorInteract => _errorInteract;

        protected MvxInteraction<string> _errorInteract = new MvxInteraction<string>();
        public BaseViewModel()
        {
            BackCommand = new MvxAsyncCommand(OnGoBack);
        }


        public IMvxAsyncCommand BackCommand { get; private set; }

        protected async Task OnGoBack()
        {
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(this);

        }



    }

    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class BaseViewModel<TParameter, TResult> : BaseViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        public abstract void Prepare(TParameter parameter);
    }



    public abstract class BaseViewModelResult<TResult> : BaseViewModel, IMvxViewModelResult<TResult>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Cancellation happens only when the view is really finishing and the result task is
            // neither completed nor faulted, so an awaiting caller is released rather than left
            // waiting; a null source skips it.
            if (viewFinishing && CloseCompletionSource?.Task.IsCompleted == false && !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource?.TrySetCanceled();

            base.ViewDestroy(viewFinishing);
        }
    }
}
