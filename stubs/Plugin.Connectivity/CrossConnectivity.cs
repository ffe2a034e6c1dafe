// Stand-in for the Xam.Plugin.Connectivity package: connectivity from this machine's network state.
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        bool? _forced;

        internal ConnectivityImplementation()
        {
            NetworkChange.NetworkAvailabilityChanged += (s, e) => RaiseConnectivityChanged();
        }

        /// <summary>
        /// Follows this machine's network availability, not a phone radio, unless SetConnected has
        /// forced a value.
        /// </summary>
        public bool IsConnected => _forced ?? NetworkInterface.GetIsNetworkAvailable();

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // The device turns the network off (false) or back to the machine's state (null), e.g. flight mode.
        public void SetConnected(bool? connected)
        {
            _forced = connected;
            RaiseConnectivityChanged();
        }

        void RaiseConnectivityChanged() =>
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (!IsConnected)
                return false;
            using (var client = new TcpClient())
            {
                Task connect = client.ConnectAsync(host, port);
                return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
            }
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
