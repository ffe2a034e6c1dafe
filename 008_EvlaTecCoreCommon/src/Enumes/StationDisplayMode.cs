/*
 * Station display modes 0 to 2. Shipments, Stations, Tour and All are aliases that share those
 * values.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum StationDisplayMode
    {
        SingleStation = 0,
        Shipments = SingleStation,
        MultipleStation = 1,
        Stations = MultipleStation,
        Tour = MultipleStation,
        IndividualSingleStation = 2,
        All = IndividualSingleStation
    }
}
