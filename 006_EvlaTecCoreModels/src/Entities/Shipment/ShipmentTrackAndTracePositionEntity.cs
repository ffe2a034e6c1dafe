/*
 * Stores one cargo line in the shipments database: identifiers, dimensions, weights, counts with
 * their unit ids, accounting codes, and numbered free fields. Integer fields pass through
 * DefaultTypeJsonConverter when Newtonsoft.Json reads or writes them, while doubles, strings,
 * dates and the bool use default handling matched by property name.
 */
using System;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    /// <summary>
    /// One cargo line of a shipment, linked by EvlaTecShipmentContentEntityId.
    /// </summary>
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentTrackAndTracePositionEntity : BaseEntity
    {
        public int EvlaTecShipmentContentEntityId { get; set; }

        /// <summary>
        /// NotNull makes the DetailId column non-nullable; unlike the ints below, it is not a
        /// nullable type.
        /// </summary>
        [NotNull]
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int DetailId { get; set; }

        /// <summary>
        /// AccountTable, CostCenter and CostUnit are nullable ints, and the string fields
        /// AccountTableSAP, CostCenterSAP and CostUnitSAP are kept separately, with no conversion
        /// between them here.
        /// </summary>
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? AccountTable { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? CostCenter { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? CostUnit { get; set; }

        /// <summary>
        /// Dimensions are whole numbers and nullable, so a missing value stays null instead of
        /// zero.
        /// </summary>
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? Length { get; set; }
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? Width { get; set; }
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? Height { get; set; }
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? FreeNumber1 { get; set; }
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int? FreeNumber2 { get; set; }

        public string Reference { get; set; }
        public string Content { get; set; }
        public string Content2 { get; set; }
        /// <summary>
        /// Weights and loading meters are nullable doubles with no JSON converter, unlike the int
        /// fields above.
        /// </summary>
        public double? Weight { get; set; }
        public double? TareWeight { get; set; }
        public double? ChargebleWeight { get; set; }
        public double? LoadingMeter { get; set; }
        public string ArticleNo { get; set; }
        /// <summary>
        /// Each count is paired with a string id field: Pallets with PalletId, Packages with
        /// PackageId, and Quantity with QuantityId.
        /// </summary>
        public double? Pallets { get; set; }
        public string PalletId { get; set; }
        public double? Packages { get; set; }
        public string PackageId { get; set; }
        public double? Quantity { get; set; }
        public string QuantityId { get; set; }
        public double? DeclaredValue { get; set; }
        public string AccountTableSAP { get; set; }
        public string CostCenterSAP { get; set; }
        public string CostUnitSAP { get; set; }
        public string Compartment { get; set; }
        public string FreeText1 { get; set; }
        public string FreeText2 { get; set; }
        public string FreeText3 { get; set; }
        public double? FreeAmount1 { get; set; }
        public double? FreeAmount2 { get; set; }
        public DateTime? FreeDate1 { get; set; }
        public DateTime? FreeDate2 { get; set; }
        /// <summary>
        /// Non-nullable bool with a NOT NULL column; a missing JSON value leaves it false.
        /// </summary>
        [NotNull]
        public bool ReeferCargo { get; set; }
        /// <summary>
        /// FreeAmount3 to FreeAmount12 continue FreeAmount1 and FreeAmount2, separated from them by
        /// the fields in between.
        /// </summary>
        public double? FreeAmount3 { get; set; }
        public double? FreeAmount4 { get; set; }
        public double? FreeAmount5 { get; set; }
        public double? FreeAmount6 { get; set; }
        public double? FreeAmount7 { get; set; }
        public double? FreeAmount8 { get; set; }
        public double? FreeAmount9 { get; set; }
        public double? FreeAmount10 { get; set; }
        public double? FreeAmount11 { get; set; }
        public double? FreeAmount12 { get; set; }
    }
}
