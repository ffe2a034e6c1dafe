/*
 * Describes one stop of a tour: sequence, location, distances, times, loads and address text. It
 * inherits TourType by deriving from TourEntity. Scalar fields map to "AppSpedShipments". The
 * [Ignore]d collections hold related coordinates, shipments, appointments and transport sections,
 * which are attached only in memory. Nullable ints and doubles can be absent, while plain ones
 * fall back to 0.
 */
using System.Collections.Generic;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.Station;
using EvlaTec.Core.Models.Entities.Tour;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities
{
    [DatabaseMapping(tableName: "AppSpedShipments")]
    public class StationEntity : TourEntity
    {
        /// <summary>
        /// TourNo and TourId are nullable, so a station can exist without a tour reference.
        /// </summary>
        public int? TourNo { get; set; }
        public int? TourId { get; set; }
        public int StationsId { get; set; }
        public int StationsNo { get; set; }
        public int StationStatus { get; set; }
        public int SequenceId { get; set; }
        public int WaypointType { get; set; }
        public int LocalityId { get; set; }
        public string CountryCode { get; set; }
        public int? DriveTime { get; set; }
        public int? BreakTime { get; set; }
        /// <summary>
        /// CoordinateId is the stored link. Coordinate below holds the loaded object and is not
        /// persisted.
        /// </summary>
        public int CoordinateId { get; set; }
        /// <summary>
        /// There are four distance variants: total and empty, each with and without toll. Each is a
        /// plain double that defaults to 0. The two cost fields after them are nullable instead.
        /// </summary>
        public double Distance { get; set; }
        public double DistanceEmpty { get; set; }
        public double DistanceToll { get; set; }
        public double DistanceTollEmpty { get; set; }
        public double? DistanceCost { get; set; }
        public double? DistanceTollCost { get; set; }
        public int? CustomerId { get; set; }
        public string SearchText { get; set; }
        public string Description { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public int? Icon { get; set; }
        public int? Tolerance { get; set; }
        public int Warning { get; set; }
        public string TelematicMessageMC { get; set; }
        public double? Weight { get; set; }
        public double? StoragePlaces { get; set; }
        public double? LoadingMeter { get; set; }
        public bool HasBusinessTimes { get; set; }
        public int? AddressTypeAction { get; set; }
        public int? AdressTypeId { get; set; }
        public double WaitingTime { get; set; }
        public int? TelematicTextId { get; set; }
        public double? Packages { get; set; }
        public double? Pallets { get; set; }
        public double? Pieces { get; set; }
        /// <summary>
        /// The time zone is kept as an id string, not as a TimeZoneInfo object, so it can be stored
        /// as a column.
        /// </summary>
        public string TimeZoneInfoId { get; set; }

        [Ignore]
        public LocationCoordinatesEntity Coordinate { get; set; }

        [Ignore]
        public List<ShipmentOverviewEntity> Shipments { get; set; }

        /// <summary>
        /// Each AppointmentEntity here refers back to its station through EvlaTecStationId.
        /// </summary>
        [Ignore]
        public List<AppointmentEntity> Appointments { get; set; }

        /// <summary>
        /// The list holds whole TransportSectionEntity objects, not bare ids. Each one carries
        /// EvlaTecStationId and TransportSectionId.
        /// </summary>
        [Ignore]
        public List<TransportSectionEntity> TransportSectionIds { get; set; }

        public StationEntity() { }
    }
}
