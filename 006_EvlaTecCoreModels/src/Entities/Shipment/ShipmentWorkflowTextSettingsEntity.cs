/*
 * Six flags in the shipments database that mark which kinds of text are available: delivery,
 * shipping order, disposition, invoice, credit note and agreement. This object is held by
 * ShipmentWorkflowStatusSettingsEntity.TextSettings.
 */
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(EntitiesConstants.AppSpedShipmentsDatabase)]
    public class ShipmentWorkflowTextSettingsEntity : BaseEntity
    {
        public bool IsDeliveryTextAvailable { get; set; }
        public bool IsShippingOrderTextAvailable { get; set; }
        public bool IsDispositionTextAvailable { get; set; }
        public bool IsInvoiceTextAvailable { get; set; }
        public bool IsCreditNoteTextAvailable { get; set; }
        public bool IsAgreementTextAvailable { get; set; }
    }
}
