/*
 * Starts and stops geolocation tracking according to whether route data is cached, and stores each
 * arriving location tagged with the current cached tour number. The constructor reads the current
 * web API settings and subscribes to location events. StartAsync begins listening if route data
 * already exists, then subscribes to route-data and web-API changes, which restart or stop the
 * listener. Stop undoes StartAsync, and Dispose also removes the location subscription.
 */
using EvlaTec.Core.BLL;
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.WebApi;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace EvlaTec.Core.Services.Handlers
{
    public class GeolocationListenerServiceHandler : IDisposable
    {
        private WebApiSettingsEntity m_WebApiSettings;

        private ShipmentBLL m_ShipmentBll;
        private WebApiBLL m_WebApiBll;

        private GeolocationListenerService m_GeolocationListenerService;
        private LocationCoordinatesBLL m_LocationCoordinatesBLL;

        public GeolocationListenerServiceHandler()
        {
            // Requests a new LocationCoordinatesBLL instance rather than the shared one.
            m_LocationCoordinatesBLL = DependencyService.Get<LocationCoordinatesBLL>(DependencyFetchTarget.NewInstance);
            m_WebApiBll = DependencyService.Get<WebApiBLL>();
            // These settings may be null, in which case the listener uses its built-in defaults.
            m_WebApiSettings = m_WebApiBll.CurrentWebApi.AppSpedWebApiSettingsEntity;
            m_ShipmentBll = DependencyService.Get<ShipmentBLL>();
            m_GeolocationListenerService = DependencyService.Get<GeolocationListenerService>();
            m_GeolocationListenerService.LocationArrived += OnLocationArrived;
        }

        public async Task StartAsync()
        {
            if (m_ShipmentBll.IsAnyRouteDataInCache)
            {
                await m_GeolocationListenerService.StartListeningAsync(m_WebApiSettings);
            }

            m_WebApiBll.CurrentWebApiChanged += OnCurrentWebApiChanged;
            m_ShipmentBll.RouteDataInCacheChanged += OnRouteDataInCacheChanged;
        }

        public void Stop()
        {
            m_GeolocationListenerService.StopListening();
            m_WebApiBll.CurrentWebApiChanged -= OnCurrentWebApiChanged;
            m_ShipmentBll.RouteDataInCacheChanged -= OnRouteDataInCacheChanged;
        }

        /// <summary>
        /// True means route data became available, so listening starts with the stored settings;
        /// false stops it.
        /// </summary>
        private async void OnRouteDataInCacheChanged(object sender, bool e)
        {
            if (e)
            {
                await m_GeolocationListenerService.StartListeningAsync(m_WebApiSettings);
            }
            else
            {
                m_GeolocationListenerService.StopListening();
            }
        }

        private async void OnCurrentWebApiChanged(object source, WebApiChangedEventArgs e)
        {
            if (!m_ShipmentBll.IsAnyRouteDataInCache)
            {
                // Kept for the start that follows when route data is cached.
                m_WebApiSettings = e.Entity.AppSpedWebApiSettingsEntity;
                m_GeolocationListenerService.StopListening();
                return;
            }

            // Nothing changes when the new settings equal the stored ones, or when both are null
            // and the listener is already running. Otherwise the stored settings are replaced and
            // the listener is restarted.
            if ((m_WebApiSettings != null && m_WebApiSettings.Equals(e.Entity.AppSpedWebApiSettingsEntity)) ||
                (m_WebApiSettings == null && e.Entity.AppSpedWebApiSettingsEntity == null && m_GeolocationListenerService.IsListening))
            {
                return;
            }

            m_WebApiSettings = e.Entity.AppSpedWebApiSettingsEntity;

            // Stop and start run inside a task started by the factory. Because the lambda is
            // async, the awaited outer task completes once the lambda reaches its first await.
            await Task.Factory.StartNew(async () =>
            {
                m_GeolocationListenerService.StopListening();
                await m_GeolocationListenerService.StartListeningAsync(m_WebApiSettings);
            });
        }

        private void OnLocationArrived(object sender, LocationCoordinatesEntity e)
        {
            // The tour number is read from the web API each time a location arrives, not when
            // listening started.
            e.TourNo = m_WebApiBll.CurrentWebApi.CachedTourNo;
            m_LocationCoordinatesBLL.Insert(e);

            if (Common.Settings.IsAPITracingEnabled)
            {
                DependencyService.Get<IEventLogger>().Info(
                    $"{e.Date} New location for tourNo {e.TourNo} saved: {e.Latitude} - {e.Longitude}. The user ActivityType: {e.ActivityType}. The tour no is: {e.TourNo}");
            }
        }

        public void Dispose()
        {
            m_GeolocationListenerService.LocationArrived -= OnLocationArrived;
            Stop();
        }
    }
}
