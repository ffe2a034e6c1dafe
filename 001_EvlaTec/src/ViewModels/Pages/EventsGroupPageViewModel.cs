/*
 * Lists the events of one events group and can delete the whole group. Arriving with an
 * EventsGroupEntity loads the complete group on a worker thread, wraps each event in an
 * EventViewModel, trims the list with RestrictCollectionSize, and assigns Events on the main
 * thread. Returning from an event page removes the event that page cleared. ClearCommand asks for
 * confirmation, deletes the group in the background, sets IsCleared and goes back. Because
 * NextActionArgument is this instance, the groups list page can then read IsCleared and
 * EventsGroup.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Events;
using EvlaTec.Extensions;
using EvlaTec.Helpers;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EvlaTec.ViewModels.Pages
{
    public class EventsGroupPageViewModel : ViewModelBase, IDisposable
    {
        private ObservableCollection<EventViewModel> m_Events;
        private Command m_ClearCommand;
        private bool m_IsCleared = false;
        public EventsGroupEntity EventsGroup { get; private set; }
        public ObservableCollection<EventViewModel> Events
        {
            get => m_Events;
            set
            {
                m_Events = value;
                OnPropertyChanged(nameof(Events));
            }
        }
        /// <summary>
        /// Computed without a backing field. SetIsBusy and the event removal raise its notification
        /// by name.
        /// </summary>
        public bool CanExecuteClear
        {
            get => !IsBusy && m_Events?.Count > 0;
        }
        public bool IsCleared
        {
            get => m_IsCleared;
            set
            {
                m_IsCleared = value;
                OnPropertyChanged(nameof(IsCleared));
            }
        }

        public EventsGroupPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            m_ClearCommand = new Command(OnClearAsync);

            NextActionArgument = this;
        }

        public ICommand ClearCommand => m_ClearCommand;

        /// <summary>
        /// The delete runs off the UI thread. IsCleared, navigation and the busy reset are sent
        /// back to the main thread because they change bound state.
        /// </summary>
        public async void OnClearAsync(object obj)
        {
            if (await ServiceAccessor.DialogManager.DisplayPromptAsync(CurrentAction, AppSpedResources.ClearEventsGroupPrompt))
            {
                SetIsBusy(true);
                await Task.Factory.StartNew(() =>
                {
                    ServiceAccessor.EventsBLL.DeleteEventsGroups(new[] { EventsGroup });
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsCleared = true;
                        GoBack();

                        SetIsBusy(false);
                    });
                });
            }
        }

        public async override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            if (previousAction == NavigationAction.EventPage)
            {
                EventPageViewModel eventPageViewModel = argument as EventPageViewModel;

                //Deleting event from collection.
                if (eventPageViewModel.IsCleared)
                {
                    // Compares Event with ==, which finds the entry whose Event is the one the
                    // event page reports.
                    EventViewModel events = Events.FirstOrDefault(s => s.Event == eventPageViewModel.Event);

                    if (events != null)
                    {
                        Events.Remove(events);
                    }

                    // The count changed, so the Clear availability is raised again.
                    OnPropertyChanged("CanExecuteClear");
                }
            }
            else if (argument is EventsGroupEntity group)
            {
                SetIsBusy(true);
                await Task.Factory.StartNew(() =>
                {
                    // GetEventsGroupFromDatabase also sets EventsGroup as a side effect, and it
                    // does so on this worker thread.
                    ObservableCollection<EventViewModel> events = GetEventsGroupFromDatabase(argument as EventsGroupEntity);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Events = events;
                        IsCleared = false;

                        SetIsBusy(false);
                    });
                });
            }
        }

        private void SetIsBusy(bool value)
        {
            IsBusy = value;
            OnPropertyChanged("CanExecuteClear");
        }

        /// <summary>
        /// Replaces EventsGroup with the fully loaded group before building the view models. Later
        /// deletes and the groups page therefore use that loaded entity.
        /// </summary>
        private ObservableCollection<EventViewModel> GetEventsGroupFromDatabase(EventsGroupEntity argument)
        {
            EventsGroup = ServiceAccessor.EventsBLL.GetCompleteEventsGroup(argument);
            return new ObservableCollection<EventViewModel>(EventsGroup.Events.Select(s => new EventViewModel(s, ServiceAccessor)).RestrictCollectionSize(CurrentAction).ToList());
        }
    }
}
