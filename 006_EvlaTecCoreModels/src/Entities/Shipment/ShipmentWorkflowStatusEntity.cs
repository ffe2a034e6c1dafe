/*
 * A status text entry in the shipments database with a text id and text, linked to a workflow
 * status setting and to another entry of its own type.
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
    public class ShipmentWorkflowStatusEntity : BaseEntity
    {
        public int EvlaTecShipmentWorkflowStatusSettingsEntityId { get; set; }
        public int EvlaTecShipmentWorkflowStatusEntityId { get; set; }

        [NotNull]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int OrderStatusTextId { get; set; }

        /// <summary>
        /// Nested entries of the same type, read from JSON key AdditionalOrderStatusTexts. SQLite
        /// skips this list, leaving EvlaTecShipmentWorkflowStatusEntityId as the only stored id of
        /// this type.
        /// </summary>
        [Ignore]
        [JsonProperty("AdditionalOrderStatusTexts")]
        public List<ShipmentWorkflowStatusEntity> AdditionalStatusTexts { get; set; }

        public string Text { get; set; }
    }
}
