// AndroidHost (stand-in for the phone): the app's main thread, a loop that runs posted work one
// item at a time; await continuations started on it come back to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace AndroidHost
{
    public sealed class MainLoop : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        int _running;

        public MainLoop()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref _running);
                try { action(); }
                catch (Exception ex) { Console.Error.WriteLine("main thread: " + ex); }
                finally { Interlocked.Decrement(ref _running); }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return true; });

        /// <summary>Runs at once on the main thread, else posts it there.</summary>
        public void Run(Action action)
        {
            if (IsMainThread) action();
            else Add(action);
        }

        /// <summary>Work posted by a thread the app left running after the loop ended is dropped, as with a process that is gone.</summary>
        void Add(Action action)
        {
            try { _queue.Add(action); }
            catch (InvalidOperationException) { }
        }

        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            var result = new TaskCompletionSource<T>();
            _queue.Add(() => { try { result.SetResult(func()); } catch (Exception ex) { result.SetException(ex); } });
            return result.Task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until the loop has had nothing to do for a while (at most the given time).</summary>
        public void Settle(int quietMs = 60, int maxMs = 3000)
        {
            var quietSince = DateTime.UtcNow;
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            while (DateTime.UtcNow < end)
            {
                Thread.Sleep(10);
                if (_queue.Count > 0 || _running > 0)
                    quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs)
                    return;
            }
        }

        public void Dispose() => _queue.CompleteAdding();
    }
}
