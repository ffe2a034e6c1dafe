// Stand-in for the Xam.Plugin.Geolocator package: the device's position, given by the phone with SetPosition.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        readonly object _lock = new object();
        Position _position, _lastReported;
        TaskCompletionSource<Position> _nextFix = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
        double _minimumDistance;

        internal GeolocatorImplementation() { }

        /// <summary>
        /// Always true in this stub, whatever the device; the package reports whether a location
        /// provider exists.
        /// </summary>
        public bool IsGeolocationAvailable => true;

        // Location turned on in the device settings.
        public bool IsGeolocationEnabled { get; set; } = true;

        public bool IsListening { get; private set; }

        public event EventHandler<PositionEventArgs> PositionChanged;

        // The GPS gets a fix: callers waiting for one get it, listeners get it when it is far enough from the last one.
        public void SetPosition(double latitude, double longitude)
        {
            var position = new Position(latitude, longitude);
            TaskCompletionSource<Position> waiting;
            lock (_lock)
            {
                _position = position;
                waiting = _nextFix;
                _nextFix = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            waiting.TrySetResult(position);
            if (!IsListening || (_lastReported != null && DistanceMeters(_lastReported, position) < _minimumDistance))
                return;
            _lastReported = position;
            PositionChanged?.Invoke(this, new PositionEventArgs(position));
        }

        // The known fix, or the next one; throws TimeoutException when none comes within the timeout.
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            lock (_lock)
            {
                // Once any fix exists, it is returned at once with no fresh reading;
                // includeHeading and IsGeolocationEnabled are not consulted.
                if (_position != null)
                    return Task.FromResult(_position);
                return _nextFix.Task.WaitAsync(timeout ?? Timeout.InfiniteTimeSpan, token ?? CancellationToken.None);
            }
        }

        /// <summary>
        /// minimumTime and listenerSettings are ignored, and only the distance filter limits
        /// PositionChanged; the first fix after starting is always reported.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            _minimumDistance = minimumDistance;
            _lastReported = null;
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        static double DistanceMeters(Position a, Position b)
        {
            double rad = Math.PI / 180, dLat = (b.Latitude - a.Latitude) * rad, dLon = (b.Longitude - a.Longitude) * rad;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a.Latitude * rad) * Math.Cos(b.Latitude * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    /// <summary>
    /// Only latitude and longitude are kept; the package's Position also carries fields such as
    /// altitude, accuracy, heading and speed.
    /// </summary>
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }

        public Position Position { get; }
    }

    public enum ActivityType { Other, AutomotiveNavigation }

    public class ListenerSettings
    {
        public ActivityType ActivityType { get; set; }
        public bool AllowBackgroundUpdates { get; set; }
        public bool DeferLocationUpdates { get; set; }
        public double? DeferralDistanceMeters { get; set; }
        public TimeSpan? DeferralTime { get; set; }
        public bool ListenForSignificantChanges { get; set; }
        public bool PauseLocationUpdatesAutomatically { get; set; }
    }
}
