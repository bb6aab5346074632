using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core
{
    /// <summary>
    /// Runs the tasks given to it one after another.
    /// </summary>
    public class TaskSynchronizationScope
    {
        readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public async Task RunAsync(Func<Task> task)
        {
            await _semaphore.WaitAsync();
            try
            {
                await task();
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
