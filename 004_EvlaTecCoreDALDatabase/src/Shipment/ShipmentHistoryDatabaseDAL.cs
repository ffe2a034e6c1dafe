/*
 * Stores a shipment history and the shipment overviews that belong to it, linking each overview to
 * the history through AppSpedShipmentHistoryId. Overviews are created one by one through
 * ShipmentOverviewDatabaseDAL, then read back and deleted by that link. Updating a history does
 * not write its overviews.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class ShipmentHistoryDatabaseDAL : WebApiBoundedRelationalDatabaseDAL<ShipmentHistoryEntity>
    {
        private ShipmentOverviewDatabaseDAL _shipmentOverviewDatabaseDAL;
        private ShipmentWorkflowDatabaseDAL _shipmentWorkflowDatabaseDAL;
        public ShipmentHistoryDatabaseDAL()
        {
            _shipmentOverviewDatabaseDAL = new ShipmentOverviewDatabaseDAL();
            _shipmentWorkflowDatabaseDAL = new ShipmentWorkflowDatabaseDAL();

        }

        /// <summary>
        /// Each overview receives the history's EvlaTecId before it is created, so that id must
        /// already be set when this runs.
        /// </summary>
        protected override void CreateChildrens(ShipmentHistoryEntity entity)
        {
            if (entity.Shipments != null)
            {
                entity.Shipments.ForEach(s =>
                {
                    s.AppSpedShipmentHistoryId = entity.EvlaTecId;
                    _shipmentOverviewDatabaseDAL.Create(s);
                });
            }
        }

        protected override void DeleteChildrens(ShipmentHistoryEntity entity)
        {
            if (entity.Shipments != null)
            {
                // Runs only when Shipments is non-null, and then removes every overview linked to
                // the history, not just those in the list.
                DeleteChildrens(_shipmentOverviewDatabaseDAL, entity.EvlaTecId, nameof(ShipmentOverviewEntity.AppSpedShipmentHistoryId));
            }
        }

        protected override void ReadChildrens(ShipmentHistoryEntity entity)
        {
            entity.Shipments = GetChildrens(_shipmentOverviewDatabaseDAL, entity.EvlaTecId, nameof(ShipmentOverviewEntity.AppSpedShipmentHistoryId));
        }

        protected override void UpdateChildrens(ShipmentHistoryEntity entity)
        {
        }
    }
}
