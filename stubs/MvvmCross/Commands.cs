// MvvmCross replacement (MvvmCross is not served here): synchronous and asynchronous commands.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : ICommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
        void Cancel();
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
        void Cancel();
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>A command parameter as the command's type; null or another type gives the default.</summary>
        protected static T Cast<T>(object parameter) => parameter is T value ? value : default;
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();
        public bool CanExecute() => CanExecute(null);
        public void Execute(object parameter) { if (CanExecute(parameter)) _execute(); }
        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand, IMvxCommand<T>
    {

        readonly Action<T> _execute;
        readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast<T>(parameter));
        public bool CanExecute(T parameter) => CanExecute((object)parameter);
        public bool CanExecute() => CanExecute(null);
        public void Execute(object parameter) { if (CanExecute(parameter)) _execute(Cast<T>(parameter)); }
        public void Execute(T parameter) => Execute((object)parameter);
        public void Execute() => Execute(null);
    }

    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        readonly bool _allowConcurrentExecutions;
        CancellationTokenSource _cts;
        int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => _running > 0;

        protected bool CanRun => _allowConcurrentExecutions || _running == 0;

        protected async Task Run(Func<CancellationToken, Task> body)
        {
            if (!CanRun)
                return;
            Interlocked.Increment(ref _running);
            _cts = new CancellationTokenSource();
            RaiseCanExecuteChanged();
            try
            {
                await body(_cts.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }

        public void Cancel() => _cts?.Cancel();

        /// <summary>An ICommand call has no one to await it: failures are written out, not lost.</summary>
        protected static async void Forget(Task task)
        {
            try { await task; }
            catch (Exception ex) { Console.WriteLine($"mvx Error: command failed: {ex}"); }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        readonly Func<CancellationToken, Task> _execute;
        readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(_ => execute(), canExecute, allowConcurrentExecutions) { }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanRun && (_canExecute == null || _canExecute());
        public bool CanExecute() => CanExecute(null);
        public Task ExecuteAsync(object parameter = null) => CanExecute(parameter) ? Run(_execute) : Task.CompletedTask;
        public void Execute(object parameter) => Forget(ExecuteAsync(parameter));
        public void Execute() => Execute(null);
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>, IMvxCommand
    {
        readonly Func<T, CancellationToken, Task> _execute;
        readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this((p, _) => execute(p), canExecute, allowConcurrentExecutions) { }

        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanRun && (_canExecute == null || _canExecute(Cast<T>(parameter)));
        public bool CanExecute(T parameter) => CanExecute((object)parameter);
        public bool CanExecute() => CanExecute(null);
        public Task ExecuteAsync(T parameter) => CanExecute(parameter) ? Run(ct => _execute(parameter, ct)) : Task.CompletedTask;
        public void Execute(object parameter) => Forget(ExecuteAsync(Cast<T>(parameter)));
        public void Execute(T parameter) => Execute((object)parameter);
        public void Execute() => Execute(null);
    }

    /// <summary>
    /// This builder has no members in this stub, while the MvvmCross builder creates commands for a
    /// view model's methods; nothing here does that.
    /// </summary>
    public class MvxCommandCollectionBuilder
    {
    }
}
