/*
 * Wraps the cross-platform geolocator to deliver device positions as LocationCoordinatesEntity
 * objects through the LocationArrived event. StartListeningAsync first raises a one-off current
 * fix, then starts continuous listening with options taken from the web API settings or from
 * built-in defaults, and subscribes to position changes. The initial fix and every later change go
 * through one path that drops a position identical to the last one raised, so m_LastPosition is
 * the state they share. StopListening detaches the handler and stops the geolocator, and Dispose
 * calls it.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.WebApi;
using EvlaTec.Core.Models.Mocks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.Services
{
    public class GeolocationListenerService : IDisposable
    {
        /// <summary>
        /// Holds the last position raised through LocationArrived. It is not cleared when listening
        /// stops, so after a restart an unchanged first fix is not raised.
        /// </summary>
        private Position m_LastPosition;

        /// <summary>
        /// Activity type comes from the registered detection service, or from the mock where none is registered.
        /// </summary>
        private readonly IUserActivityDetectionService m_UserActivityDetectionService = DependencyService.Get<IUserActivityDetectionService>() ?? new UserActivityDetectionServiceMock();
        private readonly IEventLogger m_EventLogger = DependencyService.Get<IEventLogger>();

        public bool IsListening => CrossGeolocator.Current.IsListening;

        public bool IsEnabled => CrossGeolocator.Current.IsGeolocationEnabled;

        public event EventHandler<LocationCoordinatesEntity> LocationArrived;

        public async Task StartListeningAsync(WebApiSettingsEntity webApiSettings)
        {
            try
            {
                // Returning early keeps a second start from re-reading the position or subscribing
                // the handler twice.
                if (IsListening)
                {
                    return;
                }

                // Waits up to 60 seconds for a fix. The result is null when geolocation is
                // unavailable, disabled or failing, and then no initial event is raised.
                Position previosLocation = await __GetCurrentLocationAsync();
                if(previosLocation != null)
                {
                    __RaiseLocationArrived(previosLocation);
                }

                // With null settings each option falls back to its default; for example, deferral
                // then uses 1000 metres and 1 minute.
                ListenerSettings listenerSettings = new ListenerSettings
                {
                    ActivityType = Plugin.Geolocator.Abstractions.ActivityType.AutomotiveNavigation,
                    AllowBackgroundUpdates = webApiSettings?.AllowBackgroundUpdates ?? true,
                    DeferLocationUpdates = webApiSettings?.DeferLocationUpdates ?? true,
                    DeferralDistanceMeters = webApiSettings?.DeferralDistanceMeters ?? 1000,
                    DeferralTime = TimeSpan.FromMinutes(webApiSettings?.DeferralTime ?? 1),
                    ListenForSignificantChanges = webApiSettings?.ListenForSignificantChanges ?? true,
                    PauseLocationUpdatesAutomatically = webApiSettings?.PauseLocationUpdatesAutomatically ?? true
                };
                // Minimum time is read as minutes. With no settings, updates are requested at most
                // every 5 minutes or 500 metres, and false leaves heading out.
                await CrossGeolocator.Current.StartListeningAsync(
                    TimeSpan.FromMinutes(webApiSettings?.MinimumTime ?? 5),
                    webApiSettings?.MinimumDistance ?? 500,
                    false,
                    listenerSettings);

                // The handler is attached only after listening has started. If starting throws, no
                // handler is attached and the error is logged.
                CrossGeolocator.Current.PositionChanged += __OnPositionChanged;
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, "GeolocationListenerService");
            }
        }

        public void StopListening()
        {
            if (!IsListening)
            {
                return;
            }

            CrossGeolocator.Current.PositionChanged -= __OnPositionChanged;
            CrossGeolocator.Current.StopListeningAsync().Wait();
        }

        public async Task<LocationCoordinatesEntity> GetCurrentLocationAsync()
        {
            Position position = await __GetCurrentLocationAsync();
            if(position == null)
            {
                return null;
            }

            LocationCoordinatesEntity entity = __CreateEntityFromPosition(position);
            return entity;
        }

        public void Dispose()
        {
            StopListening();
            GC.SuppressFinalize(this);
        }

        #region Private methods

        private static async Task<Position> __GetCurrentLocationAsync()
        {
            try
            {
                // Both checks return null straight away instead of waiting for the 60-second
                // timeout.
                if (!CrossGeolocator.Current.IsGeolocationAvailable)
                {
                    return null;
                }

                if (!CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    return null;
                }

                Position position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(60));
                return position;
            }
            catch (Exception ex)
            {
                IEventLogger eventLogger = DependencyService.Get<IEventLogger>();
                eventLogger.Error(new Exception("__GetCurrentLocationAsync : Could not get localization from GPS ; Ex: " + ex.Message));
                return null;
            }
        }

        private void __OnPositionChanged(object source, PositionEventArgs e)
        {
            try
            {
                // Exceptions thrown by LocationArrived subscribers are caught and logged here
                // instead of escaping into the geolocator's event.
                __RaiseLocationArrived(e.Position);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IEventLogger>().Error(ex);
            }
        }

        private LocationCoordinatesEntity __CreateEntityFromPosition(Position position)
        {
            // Date is the time the entity is built, in local time, not the time of the fix. The
            // activity is read from the detection service at that same moment.
            var entity = new LocationCoordinatesEntity
            {
                Date = DateTime.Now,
                Latitude = position.Latitude,
                Longitude = position.Longitude,
                ActivityType = m_UserActivityDetectionService.GetCurrentActivity(),
            };

            return entity;
        }

        private void __RaiseLocationArrived(Position position)
        {
            // Uses exact double equality, so a fix that differs by any amount in either coordinate
            // is raised.
            if (m_LastPosition != null && 
                m_LastPosition.Longitude == position.Longitude && 
                m_LastPosition.Latitude == position.Latitude)
            {
                return;
            }

            m_LastPosition = position;
            LocationCoordinatesEntity entity = __CreateEntityFromPosition(position);
            LocationArrived?.Invoke(this, entity);
        }

        #endregion Private methods
    }
}
