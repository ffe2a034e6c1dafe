/*
 * Settings for one workflow status: its type, an active flag and signature rules. It also holds
 * child lists of status texts, photo settings and disposition info, plus a text settings object,
 * none of which SQLite stores. The child entity types carry
 * EvlaTecShipmentWorkflowStatusSettingsEntityId, and the parent workflow is linked through
 * EvlaTecShipmentWorkflowEntityId.
 */
using System.Collections.Generic;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentWorkflowStatusSettingsEntity : BaseEntity
    {
        public int EvlaTecShipmentWorkflowEntityId { get; set; }
        
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int ShipmentWorkflowTextSettingsId { get; set; }

        /// <summary>
        /// Filled from JSON key OrderStatusTexts.
        /// </summary>
        [Ignore]
        [JsonProperty("OrderStatusTexts")]
        public List<ShipmentWorkflowStatusEntity> ShipmentStatusTexts { get; set; }

        [Ignore]
        public List<ShipmentWorkflowPhotoSettingsEntity> PhotoSettings { get; set; }

        [Ignore]
        public List<ShipmentWorkflowDispoInfoEntity> DispoInfoSettings { get; set; }

        [Ignore]
        public ShipmentWorkflowTextSettingsEntity TextSettings { get; set; }

        /// <summary>
        /// Read from JSON key OrderStatusType and stored in a NOT NULL column.
        /// </summary>
        [NotNull]
        [JsonProperty("OrderStatusType")]
        public ShipmentWorkflowStatusType WorkflowStatusType { get; set; }

        [NotNull]
        public bool IsActive { get; set; }

        [NotNull]
        public bool IsSignatureEnabled { get; set; }

        [NotNull]
        public bool IsSignatureRequired { get; set; }
    }
}
