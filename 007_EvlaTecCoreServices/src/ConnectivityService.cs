using EvlaTec.Core.Common;
using EvlaTec.Core.Interfaces.Helpers;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Threading.Tasks;

namespace EvlaTec.Core.Services
{
    /// <summary>
    /// Wraps the connectivity plugin and raises InternetAccessStateChanged with the plugin's
    /// IsConnected flag.
    /// </summary>
    public class ConnectivityService : IConnectivity, IDisposable
    {
        /// <summary>
        ///   <c>true</c> if this instance is connected to the internet and the connection is useful.
        /// </summary>
        public bool HasInternetAccess => CrossConnectivity.Current.IsConnected;

        public ConnectivityService()
        {
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }

        #region IConnectivity implementation

        public event EventHandler<bool> InternetAccessStateChanged;

        public async Task<bool> IsHostReachableAsync(Uri serviceUrl)
        {
            bool serviceReachable = false;
            // A null serviceUrl yields a null host, which the check below turns into a false
            // result.
            string serviceHost = serviceUrl?.Host.ToString();

            if (serviceHost.IsNullOrEmpty() == false)
            {
                // The timeout is 20000 milliseconds, so an unreachable host can hold the caller
                // for up to 20 seconds.
                serviceReachable = await CrossConnectivity.Current.IsRemoteReachable(
                    serviceHost,
                    serviceUrl.Port,
                    20000
                );
            }

            return serviceReachable;
        }

        /// <summary>
        ///   Called when the [connectivity changed] event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs" /> instance containing the event data.</param>
        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Forwards only the connected flag; the plugin may raise this more than once for one
            // transition, so subscribers can see repeated true values.
            InternetAccessStateChanged?.Invoke(this, e.IsConnected);
        }

        #endregion IConnectivity implementation

        #region IDisposable implementation

        /// <summary>
        ///   Stops listening to connectivity changes of the <see cref="T:AppSped.Core.Services.ConnectivityService"/>.
        /// </summary>
        public void Dispose()
        {
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        }

        #endregion IDisposable implementation
    }
}
