/*
 * Shows one stored event and lets the user delete it. OnNavigatedFrom copies the EventEntity
 * argument into the bindable Type, Message and Date and resets IsCleared. ClearCommand deletes the
 * event by its EvlaTecId, sets IsCleared and navigates back. The constructor sets
 * NextActionArgument to the instance itself, so the events group page gets this view model back
 * and reads IsCleared and Event to drop the deleted entry.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Events;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Pages
{
    public class EventPageViewModel : ViewModelBase
    {
        private bool m_IsCleared = false;
        private EventType m_Type;
        private string m_Message;
        private DateTime m_Date;

        public EventEntity Event { get; private set; }

        public EventType Type
        {
            get => m_Type;
            private set
            {
                m_Type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        public string Message
        {
            get => m_Message;
            private set
            {
                m_Message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        public DateTime Date
        {
            get => m_Date;
            private set
            {
                m_Date = value;
                OnPropertyChanged(nameof(Date));
            }
        }
        public bool IsCleared
        {
            get => m_IsCleared;
            private set
            {
                m_IsCleared = value;
                OnPropertyChanged(nameof(IsCleared));
            }
        }
        public ICommand ClearCommand { get; }

        public EventPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            ClearCommand = new Command(OnClear);

            NextActionArgument = this;
        }

        private void OnClear(object obj)
        {
            ServiceAccessor.EventsBLL.DeleteEvent(Event.EvlaTecId);
            IsCleared = true;

            GoBack();
        }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            if (argument != null)
            {
                Event = argument as EventEntity;
                Date = Event.EventDate;
                // Puts the location on its own line above the message text. For example, location
                // "Hall 2" and message "Door open" give "Hall 2:" followed by "Door open".
                Message = $"{Event.EventLocation}:\r\n{Event.EventMessage}";
                Type = Event.EventType;

                // Reset so that a reused instance does not report an earlier deletion.
                IsCleared = false;
            }
        }
    }
}
