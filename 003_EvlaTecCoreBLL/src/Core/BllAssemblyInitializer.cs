/*
 * Sets up the BLL layer when the app starts. It registers the business classes with the Xamarin
 * DependencyService, then gets the global database initializer and runs it. Dispose releases the
 * shared pending-shipment service.
 */
using System;
using EvlaTec.Core.BLL.Chat;
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.BLL.Station;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Interfaces.Helpers;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Core
{
    public class BllAssemblyInitializer : IAssemblyInitializer, IDisposable
    {
        public bool IsInitialized
        {
            get;
            private set;
        }

        /// <summary>
        /// Registration has to come first, because the DependencyService.Get call below only
        /// resolves types that are registered.
        /// </summary>
        public void Initialize()
        {
            __InitializeDependencyServiceContainer();

            DatabaseDALAssemblyInitializer databaseDALAssemblyInitializer = DependencyService.Get<DatabaseDALAssemblyInitializer>(DependencyFetchTarget.GlobalInstance);
            databaseDALAssemblyInitializer.Initialize();

            // If the database initialization throws, this line is never reached and IsInitialized
            // stays false.
            IsInitialized = true;
        }

        public void Dispose()
        {
            // DependencyService.Get returns the global instance by default, so this disposes the
            // same PendingShipmentBLL the app has been using.
            DependencyService.Get<PendingShipmentBLL>().Dispose();
        }

        private static void __InitializeDependencyServiceContainer()
        {
            // AppSped.Core.BLL (Shared) library
            DependencyService.Register<RadiusSearchBLL>();
            DependencyService.Register<EventsBLL>();
            DependencyService.Register<DatabaseDALAssemblyInitializer>();
            DependencyService.Register<FirebaseDataBLL>();

            DependencyService.Register<ShipmentBLL>();
            DependencyService.Register<WebApiBLL>();
            DependencyService.Register<LocationCoordinatesBLL>();
            DependencyService.Register<ShipmentStatusBLL>();
            DependencyService.Register<WebApiTokenBinding>();
            DependencyService.Register<DiagnosticWebApiBll>();

            // Chat
            DependencyService.Register<ChatBLL>();
            DependencyService.Register<ChatMessagesBLL>();

            // Pending shipment
            DependencyService.Register<PendingShipmentBLL>();
            DependencyService.Register<ShipmentDocumentStateBLL>();
            DependencyService.Register<ShipmentHistoryBLL>();

            // Station
            DependencyService.Register<StationBLL>();
            DependencyService.Register<LocationCoordinatesBLL>();
        }
    }
}
