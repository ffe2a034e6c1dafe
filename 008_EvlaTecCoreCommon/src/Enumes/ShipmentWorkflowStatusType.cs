/*
 * Shipment workflow states: Unknown 0, Pickup 1 (alias Ready) and Delivery 2 (alias Loaded).
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum ShipmentWorkflowStatusType
    {
        Unknown = 0,
        Pickup = 1,
        Ready = Pickup,
        Delivery = 2,
        Loaded = Delivery
    }
}
