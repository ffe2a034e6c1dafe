namespace EvlaTec.Core.Common.Enumes
{
    public enum WaypointType
    {
        // Same server values as WaypointTypes: a stop is a pickup (0) or a delivery (1).
        Station = 0,
        Depot = 1
    }
}
