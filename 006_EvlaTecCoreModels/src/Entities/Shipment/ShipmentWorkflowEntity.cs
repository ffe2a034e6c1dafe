/*
 * Describes one shipment workflow in the shipments database: history id, plate verification flag,
 * workflow and text ids, and name. Its status settings are held in a child list that SQLite does
 * not store.
 */
using System.Collections.Generic;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentWorkflowEntity : BaseEntity
    {
        public int AppSpedShipmentHistoryId { get; set; }
        public bool VerifyLicensePlates { get; set; }

        /// <summary>
        /// Nullable ids are read through DefaultTypeJsonConverter; if the key is missing, the value
        /// stays null.
        /// </summary>
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? WorkflowId { get; set; }

        public string Name { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? TextId { get; set; }

        /// <summary>
        /// Not persisted; rows link back through EvlaTecShipmentWorkflowEntityId.
        /// </summary>
        [Ignore]
        public List<ShipmentWorkflowStatusSettingsEntity> StatusSettings { get; set; }
    }
}
