/*
 * Contract that pairs a document id and an internal order number with a shipment workflow status.
 */
using EvlaTec.Core.Common.Enumes;

namespace AppSpedCore.Interfaces.Entities.Shipment
{
    public interface IShipmentDocumentStateEntity
    {
        int DocumentId { get; set; }
        int OrderInternalNo { get; set; }
        ShipmentWorkflowStatusType StatusType { get; set; }
    }
}
