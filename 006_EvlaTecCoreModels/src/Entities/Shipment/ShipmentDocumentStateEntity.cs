/*
 * Records a shipment document's workflow status. DocumentId and OrderInternalNo identify the
 * document, and StatusType holds its state. The class also implements
 * IShipmentDocumentStateEntity.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using AppSpedCore.Interfaces.Entities.Shipment;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping("AppSpedShipments")]
    public class ShipmentDocumentStateEntity : WebApiBoundedBaseEntity, IShipmentDocumentStateEntity
    {
        public int DocumentId { get; set; }
        public int OrderInternalNo { get; set; }

        /// <summary>
        /// This enum column is NOT NULL. An unset value is the enum's zero member.
        /// </summary>
        [NotNull]
        public ShipmentWorkflowStatusType StatusType { get; set; }
    }
}
