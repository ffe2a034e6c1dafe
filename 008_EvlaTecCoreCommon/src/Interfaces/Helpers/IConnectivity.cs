/*
 * Contract for internet availability: a current flag, a change event that carries the new value,
 * and an async check of whether a host can be reached.
 */
using System;
using System.Threading.Tasks;

namespace EvlaTec.Core.Interfaces.Helpers
{
    public interface IConnectivity
    {
        bool HasInternetAccess { get; }

        event EventHandler<bool> InternetAccessStateChanged;

        Task<bool> IsHostReachableAsync(Uri serviceUrl);
    }
}
