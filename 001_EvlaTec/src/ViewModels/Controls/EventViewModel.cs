/*
 * Wraps one event entity for display and navigation: location and date come straight from the
 * entity, the icon file name from its lower-cased event type, and the constructor records a move
 * from event group details to event details that carries this event.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Events;
using EvlaTec.Core.Services;
using EvlaTec.Core.Models;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using System;
using System.Linq;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Controls
{
    public class EventViewModel : ViewModelBase
    {
        public EventEntity Event { get; }
        public ImageSource EventImageSource => ImageSource.FromFile($"ic_event_{Event.EventType.ToString().ToLower()}.png");
        public string Location => Event.EventLocation;
        public DateTime Date => Event.EventDate;
        public string MessageFragment { get; }

        public EventViewModel(EventEntity eventEntity, ServiceAccessor serviceAccessor) 
            : 
            base(serviceAccessor) 
        {
            var message = eventEntity.EventMessage;
            // The preview keeps at most 50 characters, so a 60-character message gives its first
            // 50 and a 30-character one stays whole.
            MessageFragment = 
                message.Length >= 50
                    ? new string(message.Take(50).ToArray())
                    : message;
            Event = eventEntity;
            CurrentAction = NavigationAction.EventGroupDetails;
            NextAction = NavigationAction.EventDetails;
            NextActionArgument = eventEntity;
        }
    }
}
