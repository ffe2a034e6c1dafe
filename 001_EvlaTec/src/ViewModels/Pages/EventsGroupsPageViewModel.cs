/*
 * Lists all stored events groups, with commands to delete or upload every one of them. Arriving at
 * the page reloads the groups in the background, except when returning from a group page. IsBusy
 * gates both commands and blocks re-entry into OnNavigatedFrom. CanExecuteUpload also depends on
 * web service reachability, so the constructor subscribes to connectivity changes and Dispose
 * unsubscribes. Busy state goes through SetIsBusy, which raises both CanExecute flags again.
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
    public class EventsGroupsPageViewModel : ViewModelBase
    {
        private Command m_ClearCommand;
        private Command m_UploadCommand;
        private ObservableCollection<EventsGroupViewModel> m_EventsGroups;
        public ObservableCollection<EventsGroupViewModel> EventsGroups
        {
            get => m_EventsGroups;
            set
            {
                m_EventsGroups = value;
                OnPropertyChanged(nameof(EventsGroups));
                // Both CanExecute flags depend on the count, so they are raised again whenever a
                // new collection is assigned.
                OnPropertyChanged(nameof(CanExecuteClear));
                OnPropertyChanged(nameof(CanExecuteUpload));
            }
        }
        public bool CanExecuteClear
        {
            get => !IsBusy && m_EventsGroups?.Count > 0;
        }
        public bool CanExecuteUpload
        {
            // Needs the service to be reachable and the list to be non-empty. For example, two
            // groups while offline keep upload disabled but leave clear enabled.
            get => !IsBusy && ServiceAccessor.WebApiConnectivity.IsWebServiceReachable && m_EventsGroups?.Count > 0;
        }

        public EventsGroupsPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            ServiceAccessor.WebApiConnectivity.WebServiceConnectivityChanged += OnWebServiceConnectivityChanged;

            m_ClearCommand = new Command(OnClearAsync);
            m_UploadCommand = new Command(OnUploadAsync);
        }

        public ICommand ClearCommand => m_ClearCommand;
        public ICommand UploadCommand => m_UploadCommand;

        private async void OnClearAsync(object obj)
        {
            if (await ServiceAccessor.DialogManager.DisplayPromptAsync(CurrentAction, AppSpedResources.ClearEventsGroupPrompt))
            {
                SetIsBusy(true);
                await Task.Factory.StartNew(() =>
                {
                    // Deletes every listed group in one call, then navigates back instead of
                    // updating the list.
                    ServiceAccessor.EventsBLL.DeleteEventsGroups(m_EventsGroups.Select(s => s.EventsGroup).ToArray());
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        GoBack();

                        SetIsBusy(false);
                    });
                });
            }
        }

        /// <summary>
        /// Uploads the groups one at a time and ANDs each result into success. One failed group
        /// turns the final alert into the failure message: results true, false, true give false.
        /// </summary>
        private async void OnUploadAsync(object obj)
        {
            if (await ServiceAccessor.DialogManager.DisplayPromptAsync(CurrentAction, AppSpedResources.UploadEventsGroupPrompt))
            {
                SetIsBusy(true);
                await Task.Factory.StartNew(async () =>
                {
                    bool success = true;
                    foreach(EventsGroupViewModel group in m_EventsGroups)
                    {
                        var uploadResult = await ServiceAccessor.EventsBLL.SendEventsGroupAsync(group.EventsGroup);
                        success &= uploadResult.Success;
                    }

                    // The alert and the navigation run on the main thread, and busy is cleared
                    // before the alert is shown.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        SetIsBusy(false);
                        await ServiceAccessor.DialogManager.DisplayAlert(CurrentAction, success ? AppSpedResources.UploadEventsGroupSuccessAlert : AppSpedResources.UploadEventsGroupFailAlert);
                        GoBack();
                    });
                });
            }

            
        }

        private void SetIsBusy(bool value)
        {
            IsBusy = value;
            OnPropertyChanged("CanExecuteUpload");
            OnPropertyChanged("CanExecuteClear");
        }

        /// <summary>
        /// Only upload availability depends on connectivity, so only that flag is raised.
        /// </summary>
        private void OnWebServiceConnectivityChanged(object source, bool value)
        {
            OnPropertyChanged("CanExecuteUpload");
        }

        public async override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            // A navigation that arrives while a load or command is running is ignored.
            if (IsBusy)
            {
                return;
            }

            SetIsBusy(true);

            // Returning from a group page only removes the cleared group, matched by its
            // EvlaTecId, and does not read storage again. Any other arrival reloads all groups in
            // the background.
            if (previousAction == NavigationAction.EventsGroupPage && argument != null)
            {
                EventsGroupPageViewModel eventsGroupPageViewModel = argument as EventsGroupPageViewModel;

                //Deleting event from collection.
                if (eventsGroupPageViewModel.IsCleared)
                {
                    // The group page assigns EventsGroup from GetCompleteEventsGroup, which can be
                    // a different object from the one listed here. Matching therefore uses
                    // EvlaTecId, not the reference.
                    EventsGroupViewModel eventsGroup = EventsGroups.FirstOrDefault(s => s.EventsGroup.EvlaTecId == eventsGroupPageViewModel.EventsGroup.EvlaTecId);

                    if (eventsGroup != null)
                    {
                        EventsGroups.Remove(eventsGroup);
                    }
                }

                // Busy is cleared right away on this path because no background work was started.
                SetIsBusy(false);
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    var groups = ServiceAccessor.EventsBLL.GetEventsGroups().Select(s => new EventsGroupViewModel(s, ServiceAccessor)).ToList();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The size limit is applied on the main thread after the background load.
                        // EventsGroups gets a new collection, so its setter raises the CanExecute
                        // flags again.
                        groups = groups.RestrictCollectionSize(CurrentAction).ToList();
                        EventsGroups = new ObservableCollection<EventsGroupViewModel>(groups);

                        SetIsBusy(false);
                    });
                });
            }
        }

        /// <summary>
        /// Removes the connectivity handler added in the constructor, so the event no longer calls
        /// into this view model.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ServiceAccessor.WebApiConnectivity.WebServiceConnectivityChanged -= OnWebServiceConnectivityChanged;
        }
    }
}
