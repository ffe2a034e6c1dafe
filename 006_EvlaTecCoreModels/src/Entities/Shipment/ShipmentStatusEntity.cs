/*
 * Records one shipment status in the shipments database with order, tour, station and status ids,
 * position, dates and receipt. Extra status ids are kept as JSON text in one column and exposed as
 * a list through AdditionalOrderStatusIds. Photos, the signature document object, the status type
 * and the external fields are all skipped by SQLite.
 */
using System.Collections.Generic;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentStatusEntity : WebApiBoundedBaseEntity
    {
        /// <summary>
        /// JSON key OrderId fills OrderInternalNo; OrderNo below is matched by its own name.
        /// </summary>
        [JsonProperty("OrderId")]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int OrderInternalNo { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int OrderNo { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int TourNo { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int StationId { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int OrderStatusId { get; set; }

        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// The SQLite column is created NOT NULL even though the C# type is nullable, and the same
        /// holds for the two dates below.
        /// </summary>
        [NotNull]
        public System.DateTime? GeoPosDate { get; set; }

        [NotNull]
        public System.DateTime? StatusDate { get; set; }

        [NotNull]
        public System.DateTime? StatusTime { get; set; }

        [NotNull]
        public string Receipt { get; set; }

        [Ignore]
        public ShipmentWorkflowStatusType StatusType { get; set; }

        /// <summary>
        /// Persisted JSON text behind AdditionalOrderStatusIds; for example, ids 3 and 7 are stored
        /// as "[3,7]".
        /// </summary>
        public string AdditionalOrderStatusIdsBlobbed { get; set; }

        [Ignore]
        public List<int> AdditionalOrderStatusIds
        {
            // Each read deserializes a fresh list, so adding to the returned list changes nothing
            // stored; assign a whole list to save it.
            get
            {
                // Returned as is when IsNullOrEmpty holds for the stored text.
                var result = new List<int>();
                if (!AdditionalOrderStatusIdsBlobbed.IsNullOrEmpty())
                {
                    result = JsonConvert.DeserializeObject<List<int>>(AdditionalOrderStatusIdsBlobbed);
                }

                return result;
            }
            set
            {
                // Null sets the column to null, while an empty list stores "[]", which reads back
                // as an empty list.
                AdditionalOrderStatusIdsBlobbed = value != null ? JsonConvert.SerializeObject(value) : null;
            }
        }

        [Ignore]
        public List<ShipmentStatusDocumentEntity> PhotoDocuments { get; set; }

        /// <summary>
        /// Stored id of the signature document row; the object below is not persisted.
        /// </summary>
        public int SignatureStatusDocumentEntityId { get; set; }

        [Ignore]
        public ShipmentStatusDocumentEntity SignatureStatusDocumentEntity { get; set; }

        [Ignore]
        public Dictionary<string, string> ExternalOrderFields { get; set; }
    }
}
