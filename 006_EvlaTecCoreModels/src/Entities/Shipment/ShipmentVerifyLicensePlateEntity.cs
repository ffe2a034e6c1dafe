/*
 * Records, per tour number, whether the license plates were verified, as a row in the shipments
 * database.
 */
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentVerifyLicensePlateEntity : WebApiBoundedBaseEntity
    {
        public int TourNo { get; set; }

        public bool IsVerified { get; set; }
    }
}
