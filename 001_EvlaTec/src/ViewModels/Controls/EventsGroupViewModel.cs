/*
 * Wraps one events group for a list: its creation time is read from the entity on each access, and
 * the constructor records navigation from the chat events view to the group details, passing this
 * same group as the argument.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Events;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Services;
using EvlaTec.Core.Models;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using System;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Controls
{
    public class EventsGroupViewModel : ViewModelBase
    {
        public EventsGroupEntity EventsGroup { get; }

        public DateTime CreationTime => EventsGroup.CreationTime;

        public EventsGroupViewModel(EventsGroupEntity eventsGroup, ServiceAccessor serviceAccessor)
            :base(serviceAccessor)
        {
            EventsGroup = eventsGroup;
            CurrentAction = NavigationAction.ChatEvents;
            NextAction = NavigationAction.EventGroupDetails;
            NextActionArgument = eventsGroup;
        }
    }
}
