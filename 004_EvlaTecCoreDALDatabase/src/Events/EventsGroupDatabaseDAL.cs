/*
 * Persists event groups through the web-API-bounded relational base and keeps their EventEntity
 * children in a separate DatabaseDAL<EventEntity>. Each child hook links events to the group by
 * writing the group's EvlaTecId into EvlaTecEventsGroupEntityId, and reads fetch events by that
 * column. Single events can also be created for a given group id or deleted by their own id.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Events;

namespace EvlaTec.Core.DAL.Database.Events
{
    /// <summary>
    /// Stores event groups and their events, which point to the group through
    /// EvlaTecEventsGroupEntityId.
    /// </summary>
    public class EventsGroupDatabaseDAL : WebApiBoundedRelationalDatabaseDAL<EventsGroupEntity>
    {
        /// <summary>
        /// Handles the child event rows on their own table; created once per group DAL.
        /// </summary>
        private DatabaseDAL<EventEntity> m_EventDal;

        public EventsGroupDatabaseDAL()
        {
            m_EventDal = new DatabaseDAL<EventEntity>();
        }

        public void CreateEvent(EventEntity eventEntity, int eventsGroupEntityId)
        {
            eventEntity.EvlaTecEventsGroupEntityId = eventsGroupEntityId;
            m_EventDal.Create(eventEntity);
        }

        public void DeleteEventById(int eventId)
        {
            // Removes one event by primary key with raw SQL, leaving its group untouched.
            m_EventDal.QueryExecutor.Execute((p) => p.Execute("DELETE FROM EventEntity WHERE EvlaTecId = ?", new object[] { eventId }), nameof(DeleteEventById));
        }

        protected override void CreateChildrens(EventsGroupEntity entity)
        {
            if (entity.Events != null)
            {
                entity.Events.ForEach(s =>
                {
                    // The group must already have its EvlaTecId, otherwise every event is stored
                    // with that id's default value as its link.
                    s.EvlaTecEventsGroupEntityId = entity.EvlaTecId;
                });
                m_EventDal.CreateAll(entity.Events);
            }
        }

        protected override void DeleteChildrens(EventsGroupEntity entity)
        {
            DeleteChildrens<EventEntity>(m_EventDal, entity.EvlaTecId, nameof(EventEntity.EvlaTecEventsGroupEntityId));
        }

        protected override void ReadChildrens(EventsGroupEntity entity)
        {
            entity.Events = GetChildrens(m_EventDal, entity.EvlaTecId, nameof(EventEntity.EvlaTecEventsGroupEntityId));
        }

        protected override void UpdateChildrens(EventsGroupEntity entity)
        {
            if (entity.Events != null)
            {
                entity.Events.ForEach(s =>
                {
                    s.EvlaTecEventsGroupEntityId = entity.EvlaTecId;
                });

                // All events are written in one UpdateAll call after their link column is stamped.
                m_EventDal.QueryExecutor.Execute((d) => d.UpdateAll(entity.Events), nameof(UpdateChildrens));
            }
        }
    }
}
