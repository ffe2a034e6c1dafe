/*
 * Holds one platform name and creation time in the events database; its Events list is skipped by
 * SQLite, so events are stored as separate rows.
 */
using System;
using System.Collections.Generic;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Events
{
    [DatabaseMapping(EntitiesConstants.AppSpedEventsDatabase)]
    public class EventsGroupEntity : WebApiBoundedBaseEntity
    {
        public string Platform { get; set; }

        [NotNull]
        public DateTime CreationTime { get; set; }

        [Ignore]
        public List<EventEntity> Events { get; set; }
    }
}
