/*
 * Summarizes a tour that is still pending: its number, its date, and its pickup and delivery
 * addresses as plain strings. It is mapped to "AppSpedShipments".
 */
using System;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(tableName: "AppSpedShipments")]
    public class PendingTourEntity : WebApiBoundedBaseEntity
    {
        /// <summary>
        /// TourNo is read through DefaultTypeJsonConverter, the same converter the shipment
        /// entities put on their integer ids.
        /// </summary>
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int TourNo { get; set; }
        public DateTime Date { get; set; }
        public string PickupAddress { get; set; }
        public string DeliveryAddress { get; set; }
    }
}
