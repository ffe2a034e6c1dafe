/*
 * Groups shipment overviews together with their workflows keyed by integer id. Both collections
 * are [Ignore]d, so only the base entity columns reach the table.
 */
using System.Collections.Generic;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping("AppSpedShipments")]
    public class ShipmentHistoryEntity : WebApiBoundedBaseEntity
    {
        [Ignore]
        public List<ShipmentOverviewEntity> Shipments { get; set; }

        [Ignore]
        public Dictionary<int, ShipmentWorkflowEntity> Workflows { get; set; }
    }
}
