using EvlaTec.Core.Interfaces.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvlaTec.Core.Services
{
    /// <summary>
    /// Runs the given operations one at a time, so concurrent callers (e.g. token refreshes) wait
    /// for the running one instead of repeating it.
    /// </summary>
    public class AsyncOperationsService : IAsyncOperations
    {
        private readonly SemaphoreSlim m_Semaphore = new SemaphoreSlim(1, 1);

        public async Task<T> RunSynchronously<T>(Func<Task<T>> action)
        {
            await m_Semaphore.WaitAsync();

            try
            {
                return await action();
            }
            finally
            {
                m_Semaphore.Release();
            }
        }
    }
}
