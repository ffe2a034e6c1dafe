/*
 * Records log events by turning each Error, Info or Warning call into an EventEntity and handing
 * it to the events business logic for storage. Unless a caller passes a name explicitly, the
 * compiler fills in the calling member's name, which is stored as the event location.
 */
using EvlaTec.Core.BLL;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models.Entities.Events;

using System;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace EvlaTec.Core.Services
{
    public class EventLoggerService : IEventLogger
    {
        private EventsBLL m_EventsBll;

        public EventLoggerService()
        {
            m_EventsBll = DependencyService.Get<EventsBLL>();
        }

        public void Error(Exception ex, [CallerMemberName] string callerName = null)
        {
            // The full exception text from ToString, including type, message and stack trace,
            // becomes the stored message.
            InsertEvent(callerName, ex.ToString(), EventType.Error);
        }

        public void Info(string message, [CallerMemberName] string callerName = null)
        {
            InsertEvent(callerName, message, EventType.Info);
        }

        public void Warning(string message, [CallerMemberName] string callerName = null)
        {
            InsertEvent(callerName, message, EventType.Warning);
        }

        public void Trace(string message, [CallerMemberName] string callerName = null)
        {
        }

        private void InsertEvent(string callerName, string message, EventType eventType)
        {
            // DateTime.Now stamps the event with device local time, not UTC.
            var eventEntity = new EventEntity
            {
                EventDate = DateTime.Now,
                EventMessage = message,
                EventLocation = callerName,
                EventType = eventType
            };

            m_EventsBll.InsertEvent(eventEntity);
        }
    }
}
