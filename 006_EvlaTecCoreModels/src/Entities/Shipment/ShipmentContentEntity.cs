/*
 * Holds one shipment's order data: ids, dates, two parallel address blocks for loading and
 * delivery, and several free texts. Properties marked [Ignore] are kept out of the SQLite columns
 * and travel only on the object. Several of them have a stored integer id beside them:
 * LoadingAddressCoordinateId, DeliveryAddressCoordinateId and EvlaTecWorkflowEntityId.
 * ExternalTableDataEntity rows point back here through EvlaTecShipmentContentEntityId. [NotNull]
 * adds a NOT NULL constraint to a column. On these ints it cannot keep out a missing value,
 * because an unset int is 0.
 */
using System;
using System.Collections.Generic;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping("AppSpedShipments")]
    public class ShipmentContentEntity : WebApiBoundedBaseEntity
    {
        /// <summary>
        /// This id links the content to a history record. It is a plain int, so 0 means no value
        /// was set.
        /// </summary>
        public int AppSpedShipmentHistoryId { get; set; }

        /// <summary>
        /// The four child collections below are [Ignore]d and never read from this table. They stay
        /// null unless the code that builds the object fills them.
        /// </summary>
        [Ignore]
        public List<ShipmentTrackAndTracePositionEntity> Details { get; set; }

        [Ignore]
        public List<ShipmentWorkflowDispoInfoEntity> DispoInfos { get; set; }

        [Ignore]
        public Dictionary<string, string> ExtOrderFields { get; set; }

        [Ignore]
        public List<ExternalTableDataEntity> ExternalTableData { get; set; }

        [NotNull]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int CarrierId { get; set; }

        [NotNull]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int OrderId { get; set; }

        /// <summary>
        /// TourType uses the same converter as the ids. The stored column carries the enum's
        /// numeric value.
        /// </summary>
        [NotNull]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public TourType TourType { get; set; }

        public int OrderNo { get; set; }
        public int TourNo { get; set; }
        /// <summary>
        /// Dates and times are separate nullable fields. A loading slot, for example, is
        /// LoadingDate plus a span from LoadingTime to LoadingTimeTill.
        /// </summary>
        public DateTime? OrderDate { get; set; }
        public DateTime? LoadingDate { get; set; }

        public DateTime? LoadingTime { get; set; }

        public DateTime? LoadingTimeTill { get; set; }

        /// <summary>
        /// This flag is nullable, so it can be true, false, or not set. Code reading it has to
        /// handle all three.
        /// </summary>
        public bool? IsLoadingDateFix { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public bool? IsDeliveryDateFix { get; set; }

        public DateTime? DeliveryTime { get; set; }

        public DateTime? DeliveryTimeTill { get; set; }

        public string ReferenceNo { get; set; }
        public string DeliveryNo { get; set; }
        public string PickingNo { get; set; }
        public string TrafficModeId { get; set; }
        public string RelationAreaId { get; set; }
        public string OrderCategory { get; set; }

        /// <summary>
        /// The coordinate object is not stored in this table. LoadingAddressCoordinateId is the
        /// persisted link to it.
        /// </summary>
        [Ignore]
        public ShipmentCoordinateEntity LoadingAddressCoordinate { get; set; }

        /// <summary>
        /// LoadingAddressId and LoadingAddressCoordinateId are separate ids: one names the address
        /// record, the other its coordinate.
        /// </summary>
        [NotNull]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int LoadingAddressId { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int LoadingAddressCoordinateId { get; set; }

        public string LoadingAddressName1 { get; set; }
        public string LoadingAddressName2 { get; set; }
        public string LoadingAddressName3 { get; set; }

        public string LoadingAddressStreet { get; set; }

        public string LoadingAddressCountryCode { get; set; }
        public string LoadingAddressZip { get; set; }
        public string LoadingAddressCity { get; set; }
        public string LoadingAddressPhone { get; set; }
        public string LoadingAddressFax { get; set; }
        public string LoadingAddressEmail { get; set; }

        /// <summary>
        /// The delivery block mirrors the loading block field for field. A change to one side
        /// usually needs the same change on the other.
        /// </summary>
        [Ignore]
        public ShipmentCoordinateEntity DeliveryAddressCoordinate { get; set; }

        [NotNull]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int DeliveryAddressId { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int DeliveryAddressCoordinateId { get; set; }

        public string DeliveryAddressName1 { get; set; }
        public string DeliveryAddressName2 { get; set; }
        public string DeliveryAddressName3 { get; set; }

        public string DeliveryAddressStreet { get; set; }

        public string DeliveryAddressCountryCode { get; set; }
        public string DeliveryAddressZip { get; set; }
        public string DeliveryAddressCity { get; set; }
        public string DeliveryAddressPhone { get; set; }
        public string DeliveryAddressFax { get; set; }
        public string DeliveryAddressEmail { get; set; }

        /// <summary>
        /// The workflow object is [Ignore]d. EvlaTecWorkflowEntityId below is the column that
        /// persists the link to it.
        /// </summary>
        [Ignore]
        public ShipmentWorkflowEntity AppSpedWorkflowEntity { get; set; }

        public int EvlaTecWorkflowEntityId { get; set; }

        public string ShippingOrderText { get; set; }

        public string DispositionText { get; set; }

        public string InvoiceText { get; set; }

        public string CreditNoteText { get; set; }

        public string AgreementText { get; set; }

        public string OrderInformationText { get; set; }

        public string DeliveryText { get; set; }
    }
}
