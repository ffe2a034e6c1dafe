/*
 * Manages the web API configuration record and everything stored under it. Its own children, one
 * settings record and one token record, are linked by AppSpedWebApiEntityId and handled in the
 * Create, Read, Update and Delete hooks. Deleting a web API first clears the tables of ten bounded
 * DALs keyed by its id and then deletes the entity itself. A few direct SQL helpers update the
 * cached tour number, test whether a standard configuration exists and list all ids.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Chat;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Events;
using EvlaTec.Core.DAL.Database.Geolocation;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.WebApi;
using System.Collections.Generic;
using System.Linq;

namespace EvlaTec.Core.DAL.Database.WebApi
{
    public class WebApiDatabaseDAL : RelationalDatabaseDAL<WebApiEntity>
    {
        /// <summary>
        /// Own children of the web API entity: one settings record and one token record per entity.
        /// </summary>
        private WebApiSettingsDatabaseDAL m_WebApiSettingsDatabaseDal;
        private DatabaseDAL<WebApiTokenEntity> m_WebApiTokenDatabaseDal;

        /// <summary>
        /// These bounded DALs are used only by Delete, to clear the rows tied to a web API id.
        /// </summary>
        private WebApiBoundedDatabaseDAL<ShipmentTruckAndTrailerEntity> m_ShipmentTruckAndTrailerDal;
        private WebApiBoundedDatabaseDAL<ShipmentDocumentStateEntity> m_ShipmentDocumentStateDal;

        private ChatPartnerDatabaseDAL m_ChatPartnerDatabaseDal;
        private EventsGroupDatabaseDAL m_EventsGroupDatabaseDal;
        private LocationCoordinatesDatabaseDAL m_LocationCoordinatesDatabaseDal;
        private ShipmentContentDatabaseDAL m_ShipmentContentDatabaseDal;
        private ShipmentOverviewDatabaseDAL m_ShipmentOverviewDatabaseDal;
        private ShipmentStatusDatabaseDAL m_ShipmentStatusDatabaseDal;
        private ShipmentVerifyLicensePlateDatabaseDAL m_ShipmentVerifyLicensePlateDatabaseDal;
        private PendingShipmentDatabaseDAL m_PendingShipmentDatabaseDAL;

        public WebApiDatabaseDAL() : base()
        {
            m_WebApiSettingsDatabaseDal = new WebApiSettingsDatabaseDAL();
            m_WebApiTokenDatabaseDal = new DatabaseDAL<WebApiTokenEntity>();

            m_ChatPartnerDatabaseDal = new ChatPartnerDatabaseDAL();
            m_EventsGroupDatabaseDal = new EventsGroupDatabaseDAL();
            m_LocationCoordinatesDatabaseDal = new LocationCoordinatesDatabaseDAL();
            m_ShipmentContentDatabaseDal = new ShipmentContentDatabaseDAL();
            m_ShipmentOverviewDatabaseDal = new ShipmentOverviewDatabaseDAL();
            m_ShipmentStatusDatabaseDal = new ShipmentStatusDatabaseDAL();
            m_ShipmentTruckAndTrailerDal = new WebApiBoundedDatabaseDAL<ShipmentTruckAndTrailerEntity>();
            m_ShipmentVerifyLicensePlateDatabaseDal = new ShipmentVerifyLicensePlateDatabaseDAL();
            m_PendingShipmentDatabaseDAL = new PendingShipmentDatabaseDAL();
            m_ShipmentDocumentStateDal = new WebApiBoundedDatabaseDAL<ShipmentDocumentStateEntity>();
        }

        public void UpdateCachedTourNo(int webApiId, int? tourNo)
        {
            // Writes the single column directly with bound parameters instead of loading and
            // updating the whole entity, so no children are touched. A null tourNo stores NULL.
            Dal.QueryExecutor.Execute((s) => s.Execute("UPDATE WebApiEntity SET CachedTourNo = ? WHERE EvlaTecId = ?", tourNo, webApiId), nameof(UpdateCachedTourNo));
        }

        /// <summary>
        /// Each dependent table is cleared by this web API's id before base.Delete removes the
        /// entity, so those rows never outlive their parent. The order within the list has no
        /// dependency visible here.
        /// </summary>
        public override void Delete(WebApiEntity entity)
        {
            m_ChatPartnerDatabaseDal.DeleteAllByWebApi(entity.EvlaTecId, true);
            m_EventsGroupDatabaseDal.DeleteAllByWebApi(entity.EvlaTecId, true);
            m_LocationCoordinatesDatabaseDal.DeleteAllByWebApi(entity.EvlaTecId);
            m_ShipmentOverviewDatabaseDal.DeleteAllByWebApi(entity.EvlaTecId);
            m_ShipmentContentDatabaseDal.DeleteAllByWebApi(entity.EvlaTecId, true);
            m_ShipmentStatusDatabaseDal.DeleteAllByWebApi(entity.EvlaTecId, true);
            m_ShipmentTruckAndTrailerDal.DeleteAllByWebApi(entity.EvlaTecId);
            m_ShipmentVerifyLicensePlateDatabaseDal.DeleteAllByWebApi(entity.EvlaTecId);
            m_PendingShipmentDatabaseDAL.DeleteAllByWebApi(entity.EvlaTecId);
            m_ShipmentDocumentStateDal.DeleteAllByWebApi(entity.EvlaTecId);
            base.Delete(entity);
        }

        public bool IsStandardWebApiExists()
        {
            // Counts rows whose ConfigurationType equals the Standard enum's integer value. A
            // count of 0 returns false; a count of 1 or more returns true.
            return Dal.QueryExecutor.Execute((s) => s.ExecuteScalar<int>("SELECT COUNT(*) FROM WebApiEntity WHERE ConfigurationType = ?", (int)WebApiConfigurationType.Standard) > 0, nameof(IsStandardWebApiExists));
        }

        public IReadOnlyList<int> ReadAllWebApiIds()
        {
            // The null-conditional turns a null base read into a null return instead of an
            // exception, so callers must handle null as well as an empty list.
            return Dal.ReadAll()?.Select(s => s.EvlaTecId).ToList();
        }

        public void ClearTokenInEntities()
        {
            // Deletes every token row in the table across all web APIs, not only the tokens of one
            // entity.
            m_WebApiTokenDatabaseDal.DeleteAll();
        }

        /// <summary>
        /// Children can only point at the parent after it has its EvlaTecId, so the foreign key is
        /// copied onto each child before it is created.
        /// </summary>
        protected override void CreateChildrens(WebApiEntity entity)
        {
            if(entity.AppSpedWebApiSettingsEntity != null)
            {
                entity.AppSpedWebApiSettingsEntity.AppSpedWebApiEntityId = entity.EvlaTecId;
                m_WebApiSettingsDatabaseDal.Create(entity.AppSpedWebApiSettingsEntity);
            }

            if (entity.EvlaTecWebApiTokenEntity != null)
            {
                entity.EvlaTecWebApiTokenEntity.AppSpedWebApiEntityId = entity.EvlaTecId;
                m_WebApiTokenDatabaseDal.Create(entity.EvlaTecWebApiTokenEntity);
            }
        }

        /// <summary>
        /// Only children present on the passed entity are deleted, so the entity must have been
        /// read with its children for their rows to go.
        /// </summary>
        protected override void DeleteChildrens(WebApiEntity entity)
        {
            if(entity.AppSpedWebApiSettingsEntity != null)
            {
                m_WebApiSettingsDatabaseDal.Delete(entity.AppSpedWebApiSettingsEntity);
            }

            if (entity.EvlaTecWebApiTokenEntity != null)
            {
                m_WebApiTokenDatabaseDal.Delete(entity.EvlaTecWebApiTokenEntity);
            }
        }

        protected override void ReadChildrens(WebApiEntity entity)
        {
            // The settings row is looked up by its AppSpedWebApiEntityId column, with the parent
            // id passed as a string. The token uses the base single-child helper on the same
            // column.
            entity.AppSpedWebApiSettingsEntity = m_WebApiSettingsDatabaseDal.Read(entity.EvlaTecId.ToString(), nameof(WebApiBoundedBaseEntity.AppSpedWebApiEntityId));

            entity.EvlaTecWebApiTokenEntity = GetChildren(m_WebApiTokenDatabaseDal, entity.EvlaTecId, nameof(WebApiBoundedBaseEntity.AppSpedWebApiEntityId));
        }

        /// <summary>
        /// The parent id is copied onto each child before saving, so a child built without it still
        /// links to its parent. The token follows the same create-or-update rule as the settings.
        /// </summary>
        protected override void UpdateChildrens(WebApiEntity entity)
        {
            if (entity.AppSpedWebApiSettingsEntity != null)
            {
                entity.AppSpedWebApiSettingsEntity.AppSpedWebApiEntityId = entity.EvlaTecId;
                // A child not stored yet (id 0) is created.
                if (entity.AppSpedWebApiSettingsEntity.EvlaTecId == 0)
                    m_WebApiSettingsDatabaseDal.Create(entity.AppSpedWebApiSettingsEntity);
                else
                    m_WebApiSettingsDatabaseDal.Update(entity.AppSpedWebApiSettingsEntity);
            }

            if (entity.EvlaTecWebApiTokenEntity != null)
            {
                entity.EvlaTecWebApiTokenEntity.AppSpedWebApiEntityId = entity.EvlaTecId;
                if (entity.EvlaTecWebApiTokenEntity.EvlaTecId == 0)
                    m_WebApiTokenDatabaseDal.Create(entity.EvlaTecWebApiTokenEntity);
                else
                    m_WebApiTokenDatabaseDal.Update(entity.EvlaTecWebApiTokenEntity);
            }
        }
    }
}
