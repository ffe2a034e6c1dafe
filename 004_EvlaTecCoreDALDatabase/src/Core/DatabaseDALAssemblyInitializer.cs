/*
 * Creates the SQLite tables for each entity type the app stores, grouped by area: chat, events,
 * shipments, config and geolocation. Each CreateTable call goes through DatabasesManager. It reads
 * the target database name from the entity's DatabaseMappingAttribute, creates the table on a
 * short-lived connection and records the type in a static schema map that the clear methods use
 * later. CreateTable swallows its own exceptions, so a table that fails to create neither stops
 * the remaining groups nor keeps IsInitialized false.
 */
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.Entities.Events;
using EvlaTec.Core.Models.Entities.Firebase;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.Station;
using EvlaTec.Core.Models.Entities.WebApi;

namespace EvlaTec.Core.DAL.Database.Core
{
    public class DatabaseDALAssemblyInitializer : IAssemblyInitializer
    {
        /// <summary>
        /// Building the manager also builds a DatabaseQueryExecutor for "AppSpedShipments", which
        /// opens and caches that connection before any table is created.
        /// </summary>
        public DatabaseDALAssemblyInitializer()
        {
            m_DatabaseManager = new DatabasesManager();
        }

        #region IAssemblyInitializer

        /// <summary>
        /// Set only at the end of Initialize. Initialize does not check it, so a second call runs
        /// every CreateTable again and appends the same types to the shared schema map a second
        /// time.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The group order does not decide which database a table lands in, because each entity's
        /// attribute does that. It only sets the order in which types are recorded, and
        /// ClearContentFromDatabases later issues its DELETE statements in that order.
        /// </summary>
        public void Initialize()
        {
            CreateChatDatabase();
            CreateEventsDatabase();
            CreateShipmentsDatabase();
            CreateConfigDatabase();
            CreateGeolocationDatabase();

            IsInitialized = true;
        }

        #endregion IAssemblyInitializer

        #region Private Methods

        private void CreateGeolocationDatabase()
        {
            m_DatabaseManager.CreateTable<LocationCoordinatesEntity>();
        }

        private void CreateConfigDatabase()
        {
            m_DatabaseManager.CreateTable<WebApiEntity>();
            m_DatabaseManager.CreateTable<WebApiSettingsEntity>();
            m_DatabaseManager.CreateTable<NamedTemplateEntity>();
            m_DatabaseManager.CreateTable<ExternalTableTemplateEntity>();
            m_DatabaseManager.CreateTable<ExternalTableTemplateEntity>();
            m_DatabaseManager.CreateTable<WebApiTokenEntity>();
            m_DatabaseManager.CreateTable<FirebaseTokenEntity>();
        }

        private void CreateShipmentsDatabase()
        {
            m_DatabaseManager.CreateTable<ShipmentContentEntity>();
            m_DatabaseManager.CreateTable<ShipmentStatusEntity>();
            m_DatabaseManager.CreateTable<ShipmentOverviewEntity>();
            m_DatabaseManager.CreateTable<ShipmentHistoryEntity>();
            m_DatabaseManager.CreateTable<ShipmentTrackAndTracePositionEntity>();
            m_DatabaseManager.CreateTable<ShipmentWorkflowEntity>();
            m_DatabaseManager.CreateTable<ShipmentWorkflowStatusEntity>();
            m_DatabaseManager.CreateTable<ShipmentWorkflowStatusSettingsEntity>();
            m_DatabaseManager.CreateTable<ShipmentStatusDocumentEntity>();
            m_DatabaseManager.CreateTable<ShipmentCoordinateEntity>();
            m_DatabaseManager.CreateTable<ShipmentTruckAndTrailerEntity>();
            m_DatabaseManager.CreateTable<ShipmentVerifyLicensePlateEntity>();
            m_DatabaseManager.CreateTable<ShipmentWorkflowPhotoSettingsEntity>();
            m_DatabaseManager.CreateTable<ShipmentWorkflowTextSettingsEntity>();
            m_DatabaseManager.CreateTable<ShipmentWorkflowDispoInfoEntity>();
            m_DatabaseManager.CreateTable<ShipmentDocumentStateEntity>();
            m_DatabaseManager.CreateTable<PendingTourEntity>();
            m_DatabaseManager.CreateTable<StationEntity>();
            m_DatabaseManager.CreateTable<AppointmentEntity>();
            m_DatabaseManager.CreateTable<TransportSectionEntity>();
            m_DatabaseManager.CreateTable<ExternalTableDataEntity>();
        }

        private void CreateEventsDatabase()
        {
            m_DatabaseManager.CreateTable<EventEntity>();
            m_DatabaseManager.CreateTable<EventsGroupEntity>();
        }

        private void CreateChatDatabase()
        {
            m_DatabaseManager.CreateTable<ChatPartnerEntity>();
            m_DatabaseManager.CreateTable<ChatMessageEntity>();
        }

        #endregion Private Methods

        /// <summary>
        /// The schema map inside DatabasesManager is static, so the types recorded through this
        /// instance are visible to every other DatabasesManager.
        /// </summary>
        private DatabasesManager m_DatabaseManager;
    }
}
