/*
 * Contract that runs an async function and returns its result; AsyncOperationsService runs such
 * functions one at a time.
 */
using System;
using System.Threading.Tasks;

namespace EvlaTec.Core.Interfaces.Helpers
{
    public interface IAsyncOperations
    {
        Task<T> RunSynchronously<T>(Func<Task<T>> action);
    }
}
