/*
 * Registers the app's core services with the Xamarin.Forms DependencyService and then turns on
 * global unhandled-exception catching. Initialize needs this order because the exception handler
 * is fetched from the container, so it has to be registered first. IsInitialized becomes true only
 * after both steps finish.
 */
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Services.Firebase;
using EvlaTec.Core.Services.Handlers;
using Xamarin.Forms;

namespace EvlaTec.Core.Services.Core
{

    public class ServiceAssemblyInitializer : IAssemblyInitializer
    {

        #region Interfaces públicas

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            InitializeDependencyServiceContainer();
            // Get resolves the handler that was just registered, so a failure in registration or
            // in the handler surfaces here and leaves IsInitialized false.
            DependencyService.Get<UnhandledExceptionServiceHandler>().CatchAllUnhandledExceptions();
            IsInitialized = true;
        }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Register only records each type. Instances are created by later DependencyService.Get
        /// calls, so the order of these lines does not decide construction order.
        /// </summary>
        private void InitializeDependencyServiceContainer()
        {
            DependencyService.Register<ConnectivityService>();
            DependencyService.Register<AsyncOperationsService>();
            DependencyService.Register<EventLoggerService>();
            DependencyService.Register<GeolocationListenerServiceHandler>();
            DependencyService.Register<GeolocationListenerService>();
            DependencyService.Register<CacheSynchronizationService>();
            DependencyService.Register<WebApiConnectivityService>();
            DependencyService.Register<UnhandledExceptionServiceHandler>();
            DependencyService.Register<FirebaseNotificationsService>();
            DependencyService.Register<ShipmentTruckAndTrailerBLL>();
        }
        #endregion

    }

}
