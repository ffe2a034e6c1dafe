/*
 * Stores one latitude/longitude pair. ShipmentContentEntity links to it for its loading and
 * delivery addresses.
 */
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(tableName: "AppSpedShipments")]
    public class ShipmentCoordinateEntity : BaseEntity
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
