/*
 * Stores the lorry and trailer plates and up to two swap body ids for one tour in the shipments
 * database, linked by TourId.
 */
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentTruckAndTrailerEntity : WebApiBoundedBaseEntity
    {
        public int TourId { get; set; }

        public string LorryLicensePlate { get; set; }

        public string TrailerLicensePlate { get; set; }

        public string SwapBodyId1 { get; set; }

        public string SwapBodyId2 { get; set; }
    }
}
