/*
 * Stores one event row in the events database with its type, location, message and date.
 */
using System;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Events
{
    /// <summary>
    /// Single app log entry; belongs to an EventsGroupEntity through EvlaTecEventsGroupEntityId.
    /// </summary>
    [DatabaseMapping(EntitiesConstants.AppSpedEventsDatabase)]
    public class EventEntity : BaseEntity
    {
        /// <summary>
        /// EvlaTecId of the owning group; EventsGroupEntity.Events is not persisted, so this id is
        /// the only stored link.
        /// </summary>
        public int EvlaTecEventsGroupEntityId { get; set; }
        public EventType EventType { get; set; }
        public string EventLocation { get; set; }
        public string EventMessage { get; set; }
        [NotNull]
        public DateTime EventDate { get; set; }
    }
}
