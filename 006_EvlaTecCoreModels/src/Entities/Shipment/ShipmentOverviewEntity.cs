/*
 * Carries one shipment overview row in the shipments database, filled from JSON whose short keys
 * are bound to readable property names by JsonProperty; for example, "AufNr" fills OrderNo.
 * Integer ids go through DefaultTypeJsonConverter, and the nullable ones stay null when their key
 * is missing. On top of the members it inherits from TourEntity, it adds pickup and delivery
 * windows, loading and unloading addresses, vehicle plates, two remarks and twenty free text
 * slots.
 */
using System;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Tour;
using Newtonsoft.Json;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentOverviewEntity : TourEntity
    {
        /// <summary>
        /// These two have no JsonProperty, so Newtonsoft.Json matches them by their own property
        /// names.
        /// </summary>
        public int EvlaTecStationId { get; set; }
        public int AppSpedShipmentHistoryId { get; set; }

        /// <summary>
        /// JSON key TourIntNr fills TourId, while TourNr fills TourNo just below; the two must not
        /// be confused when mapping.
        /// </summary>
        [JsonProperty("TourIntNr")]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int TourId { get; set; }

        [JsonProperty("TourNr")]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int TourNo { get; set; }

        /// <summary>
        /// Nullable: if the AufNr key is missing, OrderNo stays null rather than zero.
        /// </summary>
        [JsonProperty("AufNr")]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? OrderNo { get; set; }

        [JsonProperty("AufIntNr")]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? OrderInternalNo { get; set; }

        [JsonProperty("BelNr")]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? LoadingAddressId { get; set; }

        [JsonProperty("EntNr")]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? UnloadingAddressId { get; set; }

        /// <summary>
        /// TourName is filled from JSON key LPosNr, not from a key named after it.
        /// </summary>
        [JsonProperty("LPosNr")]
        public string TourName { get; set; }

        /// <summary>
        /// Delivery window: the date comes from EntVonDat and the start and end times from
        /// EntVonZeit and EntBisZeit, each as a separate nullable DateTime.
        /// </summary>
        [JsonProperty("EntVonDat")]
        public DateTime? DeliveryDateFrom { get; set; }

        [JsonProperty("EntVonZeit")]
        public DateTime? DeliveryTimeFrom { get; set; }

        [JsonProperty("EntBisZeit")]
        public DateTime? DeliveryTimeTill { get; set; }

        /// <summary>
        /// Pickup window follows the same split: BelVonDat for the date, and BelVonZeit and
        /// BelBisZeit for the times.
        /// </summary>
        [JsonProperty("BelVonDat")]
        public DateTime? PickupDateFrom { get; set; }

        [JsonProperty("BelVonZeit")]
        public DateTime? PickupTimeFrom { get; set; }

        [JsonProperty("BelBisZeit")]
        public DateTime? PickupTimeTill { get; set; }

        [JsonProperty("LiefNr")]
        public string DeliveryNo { get; set; }

        [JsonProperty("RefNr")]
        public string ReferenceNo { get; set; }

        /// <summary>
        /// Loading (Bel*) and unloading (Ent*) addresses use the same key pattern: Name1, LKZ for
        /// country code, PLZ for zip code, and Ort for city.
        /// </summary>
        [JsonProperty("BelName1")]
        public string LoadingAddressName { get; set; }

        [JsonProperty("BelLKZ")]
        public string LoadingCountryCode { get; set; }

        [JsonProperty("BelPLZ")]
        public string LoadingZipCode { get; set; }

        [JsonProperty("BelOrt")]
        public string LoadingCity { get; set; }

        [JsonProperty("EntName1")]
        public string UnloadingAddressName { get; set; }

        [JsonProperty("EntLKZ")]
        public string UnloadingCountryCode { get; set; }

        [JsonProperty("EntPLZ")]
        public string UnloadingZipCode { get; set; }

        [JsonProperty("EntOrt")]
        public string UnloadingCity { get; set; }

        /// <summary>
        /// Kept as the received text from key Gefahrgut; nothing here parses it into a flag.
        /// </summary>
        [JsonProperty("Gefahrgut")]
        public string DangerousGoods { get; set; }

        /// <summary>
        /// Non-nullable bools, so a missing key leaves false.
        /// </summary>
        [JsonProperty("HasPickupStatus")]
        public bool HasPickupStatus { get; set; }

        [JsonProperty("HasDeliveryStatus")]
        public bool HasDeliveryStatus { get; set; }

        [JsonProperty("LKWPolKz")]
        public string TruckLicensePlate { get; set; }

        [JsonProperty("AnhPolKz")]
        public string TrailerLicensePlate { get; set; }

        /// <summary>
        /// TourExt1 to TourExt20 have no JsonProperty and are matched by their property names.
        /// </summary>
        public string TourExt1 { get; set; }
        public string TourExt2 { get; set; }
        public string TourExt3 { get; set; }
        public string TourExt4 { get; set; }
        public string TourExt5 { get; set; }
        public string TourExt6 { get; set; }
        public string TourExt7 { get; set; }
        public string TourExt8 { get; set; }
        public string TourExt9 { get; set; }
        public string TourExt10 { get; set; }
        public string TourExt11 { get; set; }
        public string TourExt12 { get; set; }
        public string TourExt13 { get; set; }
        public string TourExt14 { get; set; }
        public string TourExt15 { get; set; }
        public string TourExt16 { get; set; }
        public string TourExt17 { get; set; }
        public string TourExt18 { get; set; }
        public string TourExt19 { get; set; }
        public string TourExt20 { get; set; }

        /// <summary>
        /// Remarks are read from JSON keys TxtBemerk1 and TxtBemerk2.
        /// </summary>
        [JsonProperty("TxtBemerk1")]
        public string TourRemarks1 { get; set; }

        [JsonProperty("TxtBemerk2")]
        public string TourRemarks2 { get; set; }
    }
}
