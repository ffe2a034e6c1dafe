using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    /// <summary>
    /// Photo or signature attached to a shipment status, linked by EvlaTecShipmentStatusEntityId.
    /// </summary>
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentStatusDocumentEntity : BaseEntity
    {
        public int EvlaTecShipmentStatusEntityId { get; set; }
        /// <summary>
        /// Image content held as a string in the row, so large photos enlarge the database
        /// directly.
        /// </summary>
        public string ImageData { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public int DMSDocTypeId { get; set; }
    }
}
