/*
 * Stores one appointment's time window at a station in the "AppSpedShipments" mapping. Start and
 * end are each split into a separate nullable date and time, so either half can be absent.
 * StationEntity carries a list of these.
 */
using System;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;

namespace EvlaTec.Core.Models.Entities
{
    /// <summary>
    /// Time window of one appointment at a station, linked through EvlaTecStationId.
    /// </summary>
    [DatabaseMapping(tableName: "AppSpedShipments")]
    public class AppointmentEntity : BaseEntity
    {
        public int EvlaTecStationId { get; set; }
        public int AppointmentType { get; set; }
        public int LoadingType { get; set; }
        /// <summary>
        /// The start is held as two values: DateFrom for the day and TimeFrom for the time of day.
        /// DateTill and TimeTill split the end in the same way.
        /// </summary>
        public DateTime? DateFrom { get; set; }
        public DateTime? TimeFrom { get; set; }
        public DateTime? DateTill { get; set; }
        public DateTime? TimeTill { get; set; }

        public AppointmentEntity() { }
    }
}
