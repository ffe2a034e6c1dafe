/*
 * Photo rules for one workflow status setting: how many photos, which document type and name, and
 * whether photos are required.
 */
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentWorkflowPhotoSettingsEntity : BaseEntity
    {
        public int EvlaTecShipmentWorkflowStatusSettingsEntityId { get; set; }

        /// <summary>
        /// Nullable, so an absent count is kept as null and stays distinct from zero.
        /// </summary>
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? NumberOfPhotos { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int DocTypeId { get; set; }

        public bool IsPhotoRequired { get; set; }

        public string DocTypeName { get; set; }
    }
}
