/*
 * Records events into locally stored events groups and sends those groups to a web API. One group
 * at a time is kept in a static field shared by every EventsBLL instance. It is created the first
 * time an event needs it and stored in the database, and the stored groups for the current web API
 * are then trimmed to the newest 25. Sending reloads a group from the database and posts it. Once
 * the post succeeds the group is deleted locally, which also drops the cached group when it was
 * the one sent.
 */
using EvlaTec.Core.BLL.Core.Extensions;
using EvlaTec.Core.DAL.Database.Events;
using EvlaTec.Core.DAL.Web.Events;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL
{
    public class EventsBLL
    {
        private EventsGroupDatabaseDAL m_EventsGroupDatabaseDal;

        private EventWebDAL m_EventWebDal;

        private WebApiBLL m_WebApiBll;

        private static EventsGroupEntity s_ApplicationScopedEventsGroupEntity;

        private EventsGroupEntity ApplicationScopedEventsGroupEntity
        {
            get
            {
                if (s_ApplicationScopedEventsGroupEntity == null)
                {
                    // The field is assigned before Create reads the property, so that read returns
                    // this new entity instead of building another one. AppSpedWebApiEntityId is 0
                    // when there is no current web API.
                    s_ApplicationScopedEventsGroupEntity = new EventsGroupEntity
                    {
                        CreationTime = DateTime.Now,
                        Platform = Device.RuntimePlatform,
                        AppSpedWebApiEntityId = m_WebApiBll.CurrentWebApi?.EvlaTecId ?? 0,
                    };

                    m_EventsGroupDatabaseDal.Create(ApplicationScopedEventsGroupEntity);
                    TrimEventsGroups();
                }

                return s_ApplicationScopedEventsGroupEntity;
            }

            set
            {
                s_ApplicationScopedEventsGroupEntity = value;
            }
        }

        public EventsBLL()
        {
            m_EventsGroupDatabaseDal = new EventsGroupDatabaseDAL();
            m_EventWebDal = new EventWebDAL();
            m_WebApiBll = DependencyService.Get<WebApiBLL>();

            // Unauthorized responses from the events web DAL are routed to WebApiBLL's handler.
            m_EventWebDal.OnUnauthorized = m_WebApiBll.HandleUnauthorizedResponse;
        }

        public void ClearCachedEventsGroup()
        {
            s_ApplicationScopedEventsGroupEntity = null;
        }

        public IEnumerable<EventsGroupEntity> GetEventsGroups()
        {
            // Expects CurrentWebApi to be set, since its EvlaTecId is read without a null check.
            return m_EventsGroupDatabaseDal.ReadAllByWebApi(m_WebApiBll.CurrentWebApi.EvlaTecId, false);
        }

        public EventsGroupEntity GetCompleteEventsGroup(EventsGroupEntity eventsGroupEntity)
        {
            return m_EventsGroupDatabaseDal.Read(eventsGroupEntity.EvlaTecId);
        }

        public void DeleteEvent(int eventId)
        {
            m_EventsGroupDatabaseDal.DeleteEventById(eventId);
        }

        public void InsertEvent(EventEntity eventEntity)
        {
            m_EventsGroupDatabaseDal.CreateEvent(eventEntity, ApplicationScopedEventsGroupEntity.EvlaTecId);
        }

        public void DeleteEventsGroups(params EventsGroupEntity[] eventsGroupEntities)
        {
            foreach (var entityToDelete in eventsGroupEntities)
            {
                // Compares against the static field rather than the property, so a missing cached
                // group is not created just to be compared. A match clears the cache, so the next
                // event starts a new group.
                if (entityToDelete.EvlaTecId == s_ApplicationScopedEventsGroupEntity?.EvlaTecId)
                {
                    ApplicationScopedEventsGroupEntity = null;
                }

                m_EventsGroupDatabaseDal.Delete(entityToDelete);
            }
        }

        public async Task<OperationResult<bool>> SendEventsGroupAsync(EventsGroupEntity eventsGroupEntity)
        {
            if(eventsGroupEntity.AppSpedWebApiEntityId == 0)
            {
                eventsGroupEntity.BindToWebApi();
            }

            OperationResult<bool> operationResult = new OperationResult<bool>();
            var completeEventsGroupEntity = GetCompleteEventsGroup(eventsGroupEntity);

            var webRequestOperationResult = await m_EventWebDal.InsertAsync(completeEventsGroupEntity);

            // Assigns the web request's Success to Result and tests it in one step. The local copy
            // is deleted only after a successful post, so a failed group stays stored for a later
            // attempt.
            if (operationResult.Result = webRequestOperationResult.Success)
            {
                DeleteEventsGroups(eventsGroupEntity);
            }
            webRequestOperationResult.TransferOperationResultTo(operationResult);

            return operationResult;
        }

        private void TrimEventsGroups()
        {
            var events = m_EventsGroupDatabaseDal.ReadAllByWebApi(m_WebApiBll.CurrentWebApi?.EvlaTecId ?? 0, false)?.OrderBy(s => s.CreationTime).ToList();
            // Example: 27 groups sorted oldest first lose the first two, leaving the 25 newest.
            // The group just created has the latest CreationTime and so is kept.
            while (events != null && events.Count > 25)
            {
                var firstEvent = events.FirstOrDefault();
                if(firstEvent == null)
                {
                    break;
                }
                m_EventsGroupDatabaseDal.Delete(firstEvent);
                events.Remove(firstEvent);
            }
        }
    }
}
