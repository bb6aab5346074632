/*
 * Provides an async lock keyed by name. Every instance created with the same name shares one
 * SemaphoreSlim of count 1 from a static dictionary, so their RunLockedAsync calls run one at a
 * time across the process. Semaphores stay in the dictionary for the lifetime of the process.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public class NamedSlimLocker
    {
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> _semaphoreSlimDict;
        private readonly string _name;
        private readonly SemaphoreSlim _semaphore;

        static NamedSlimLocker()
        {
            _semaphoreSlimDict = new ConcurrentDictionary<string, SemaphoreSlim>();
        }

        public NamedSlimLocker(string name)
        {
            _name = name;
            // GetOrAdd keeps exactly one stored semaphore per name, even when two constructors
            // race.
            _semaphore = _semaphoreSlimDict.GetOrAdd(name,n=> new SemaphoreSlim(1, 1));
        }

        public async Task RunLockedAsync(System.Func<Task> action)
        {
            try
            {
                // Not reentrant: awaiting RunLockedAsync for the same name inside action waits
                // forever.
                await _semaphore.WaitAsync();
                await action();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<T> RunLockedAsync<T>(System.Func<Task<T>> action)
        {
            try
            {
                await _semaphore.WaitAsync();
                return await action();
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
