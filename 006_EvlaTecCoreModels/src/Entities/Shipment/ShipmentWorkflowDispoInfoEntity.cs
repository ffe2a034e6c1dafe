/*
 * Holds a disposition info entry in the shipments database with symbol and text ids plus caption
 * and text.
 */
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentWorkflowDispoInfoEntity : BaseEntity
    {
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? SymbolNo { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? TextId { get; set; }

        /// <summary>
        /// Both parent ids are nullable, so an entry can belong to a content row, a status settings
        /// row, or neither.
        /// </summary>
        public int? EvlaTecShipmentContentEntityId { get; set; }
        public int? EvlaTecShipmentWorkflowStatusSettingsEntityId { get; set; }
        public string Caption { get; set; }
        public string Text { get; set; }
    }
}
