/*
 * Disposable contract that tracks web service reachability through a flag and a change event, with
 * asynchronous setup through InitAsync.
 */
using System;
using System.Threading.Tasks;

namespace EvlaTec.Core.Interfaces.Helpers
{
    public interface IWebApiConnectivity : IDisposable
    {
        bool IsWebServiceReachable { get; }

        event EventHandler<bool> WebServiceConnectivityChanged;

        Task InitAsync();
        void SetWebApiReachableStateExclusively(Uri value);
    }
}
