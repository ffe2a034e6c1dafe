/*
 * Waypoint kinds with fixed values: Pickup 0 and Delivery 1.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum WaypointTypes
    {
        Pickup = 0,
        Delivery = 1
    }
}
