/*
 * Runs the chat list. LoadData fetches the overview of chat partners, fills Conversations on the
 * main thread and then asks ChatBLL to start caching. Each id that ChatBLL adds to CachedIds makes
 * the matching row load its full entity on a worker thread and marks the row as cached.
 * CachingCompleted then clears any busy flags left, refreshes the notification indicators and
 * replays messages that arrived while their conversation had no message list yet. ViewAppeared
 * reloads everything after a return from the details page unless caching is running; otherwise it
 * only refreshes notifications. The ChatBLL handlers are attached in the constructor and detached
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Extensions;
using EvlaTec.Core.BLL.Core;
using EvlaTec.Helpers;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using Xamarin.Forms;
using EvlaTec.Interfaces.ViewModels;

namespace EvlaTec.ViewModels.Pages
{
    public class ChatPageViewModel : ViewModelBase, INotificationHandler, IClearable
    {
        private ObservableCollection<ConversationViewModel> _conversations;
        /// <summary>
        /// Holds incoming messages whose conversation had no message list yet; they are applied
        /// again when caching completes.
        /// </summary>
        private List<ChatMessageEntity> _pendingChatMessages;
        private bool _isCachingInProgress;
        /// <summary>
        /// Recorded on every navigation and read by ViewAppeared to decide between a reload and a
        /// notification refresh.
        /// </summary>
        private NavigationAction _previousAction;

        public ChatPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        #region Properties
        public ObservableCollection<ConversationViewModel> Conversations 
        { 
                get { return _conversations; }
                set 
                {
                    if ( _conversations != value ) 
                    {
                        _conversations = value;
                        OnPropertyChanged(nameof(Conversations));
                    }
                }
        }

        /// <summary>
        /// True from the start of LoadData until CachingCompleted or a failed overview call. While
        /// it is true, ViewAppeared does not reload.
        /// </summary>
        public bool IsCachingInProgress
        {
            get { return _isCachingInProgress; }
            set { _isCachingInProgress = value; OnPropertyChanged(nameof(IsCachingInProgress)); }
        }
        #endregion
        #region Commands
        public ICommand LoadDataCommand { get; private set; }
        #endregion
        #region Lifecycle
        private void Initialize()
        {
            _conversations = new ObservableCollection<ConversationViewModel>();
            _pendingChatMessages = new List<ChatMessageEntity>();
            LoadDataCommand = new Command(LoadData);
            // Additions to CachedIds report the ids of conversations whose messages are now
            // cached.
            ServiceAccessor.ChatBLL.CachedIds.CollectionChanged += CachingStatusChanged;
            ServiceAccessor.ChatBLL.CachingCompleted += CachingCompleted;
        }

        private void AddEntitiesAsViewModels(IReadOnlyList<ChatPartnerEntity> conversations)
        {
            // The list is limited for the current action before the existing rows are cleared.
            var conversationEntitiesSizeRestricted = conversations.RestrictCollectionSize(CurrentAction);

            // The same collection is cleared and refilled, so the Conversations setter does not
            // fire.
            Conversations.Clear();
            foreach (var conversationEntity in conversationEntitiesSizeRestricted)
            {
                Conversations.Add(new ConversationViewModel(conversationEntity, ServiceAccessor.NavigationManager));
            }
        }

        private void CachingStatusChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; removals and resets of CachedIds are ignored.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // Each new item is cast to int, so any item that is not an int would throw here.
                foreach (int id in e.NewItems)
                {
                    // Ids without a row in the current list are skipped.
                    var cvm = Conversations.FirstOrDefault(p => p.ConversationEntity.EvlaTecId == id);

                    if (cvm != null)
                    {
                        // The full entity is fetched off the UI thread, and the row flags are then
                        // set on the main thread.
                        Task.Run(() =>
                        {
                            var chatPartnerEntity = GetConversationMessages(id);
                            // The replaced entity always has a non-null message list, so later
                            // calls to UpdateConversation add to it directly instead of holding
                            // the message back.
                            cvm.ConversationEntity = chatPartnerEntity;

                            
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                cvm.IsBusy = false;
                                cvm.IsConversationCached = true;
                            });
                            
                        });
                    }
                }
            }
        }

        private void CachingCompleted(object sender, EventArgs e)
        {

            // A snapshot is taken so flags can change during iteration. This also releases rows
            // whose cached event never arrived.
            foreach (var cvm in Conversations.Where(p => p.IsBusy).ToList())
            {
                cvm.IsBusy = false;
            }

            UpdateNotifications();

            IsCachingInProgress = false;

            if (_pendingChatMessages.Count <= 0)
                return;

            // The list is copied and cleared before the messages are applied, so a message whose
            // conversation still lacks messages goes back to it for the next caching run.
            var pendingChatMessages = _pendingChatMessages.ToList();
            _pendingChatMessages.Clear();

            foreach (var chatMessage in pendingChatMessages)
            {
                // UpdateConversation may put a message back into _pendingChatMessages if its row
                // still has no message list.
                UpdateConversation(chatMessage);
            }
        }

        private ChatPartnerEntity GetConversationMessages(int conversationId)
        {
            ChatPartnerEntity chatPartnerEntity = null;

            chatPartnerEntity = ServiceAccessor.ChatBLL.GetFilledChatPartner(conversationId);

            // A missing list is replaced by an empty one, so a conversation with no messages still
            // counts as loaded.
            if (chatPartnerEntity.Messages == null)
            {
                chatPartnerEntity.Messages = new List<ChatMessageEntity>();
            }

            return chatPartnerEntity;
        }

        public void UpdateNotifications()
        {
            // Update Chat Entries in List with Responses
            foreach (var cvm in Conversations)
            {
                // Notifications are looked up by the row's SenderId, and the last one supplies the
                // preview text. Example: three notifications for a sender show the third one's
                // MessageText.
                var notifications = ServiceAccessor.NotificationManager.GetMessageNotifications(cvm.ConversationEntity.SenderId);

                if (notifications.Count() > 0)
                {
                    var lastNotification = notifications.LastOrDefault();
                    cvm.IsNotificationIndicatorActive = true;
                    cvm.LastMessageText = lastNotification.MessageText;
                }
                else
                {
                    // With no notifications, only the indicator is turned off and the previous
                    // LastMessageText stays.
                    cvm.IsNotificationIndicatorActive = false;
                }
            }
        }

        public void UpdateConversation(ChatMessageEntity message)
        {
            // Update Chat DetailsView with Responses
            var cvm = Conversations.FirstOrDefault(p => p.ConversationEntity.SenderId == message.SenderId);

            // A sender without a row in the list has nothing to update; the message is already
            // stored and shows when its conversation is loaded.
            if (cvm == null)
                return;

            if(cvm.ConversationEntity.Messages != null)
            {
                cvm.ConversationEntity.Messages.Add(message);
            }
            else
            {
                // The conversation is not loaded yet, so the message waits for CachingCompleted.
                _pendingChatMessages.Add(message);
            }
        }
        #endregion
        #region Commands
        public async void LoadData()
        {
            // Both flags are set on the calling thread before any work starts, so ViewAppeared
            // cannot start a second load meanwhile.
            IsBusy = true;
            IsCachingInProgress = true;
            // The initial value is overwritten inside the task by the result from ChatBLL.
            var conversationsResult = new OperationResult<IReadOnlyList<ChatPartnerEntity>>(OperationResultSource.BusinessLogic);

            await Task.Run(async () =>
            {
                conversationsResult = await ServiceAccessor.ChatBLL.GetChatPartnersOverviewAsync();

                if (conversationsResult.Success)
                {
                    // The list is filled on the main thread before caching starts, so each cache
                    // event finds its row.
                    await Device.InvokeOnMainThreadAsync(() => AddEntitiesAsViewModels(conversationsResult.Result));
                    // Called from the worker thread only after the rows exist.
                    ServiceAccessor.ChatBLL.StartCaching(conversationsResult.Result);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Caching never starts on this path, so the flag has to be reset here;
                        // otherwise ViewAppeared would never reload.
                        IsCachingInProgress = false;

                        // An Unauthorized report gets the not-authorized text, and every other
                        // failure gets the general fault text.
                        var notAuthorized = conversationsResult.ResultRaport == OperationResultRaport.Unauthorized;

                        await ServiceAccessor.DialogManager.DisplayAlert(NavigationAction.MessageDialog, notAuthorized ? AppSpedResources.NotAuthorizedErrorMessage : AppSpedResources.ServiceGeneralFaultErrorMessage);
                    });
                }

                // Runs on both paths and may clear IsBusy before the alert has been shown.
                Device.BeginInvokeOnMainThread(() => IsBusy = false);
            });
        }

        public void Clear()
        {
            // Only the rows are removed; pending messages and the caching flag are left as they
            // are.
            Conversations.Clear();
        }
        #endregion
        #region Navigation Methods
        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
                _previousAction = previousAction;
                base.OnNavigatedFrom(previousAction, argument, false);
        }

        protected override void ViewAppeared()
        {
            // Example: coming back from the details page after caching has finished triggers a
            // full reload. Arriving from any other page, or while caching is running, only
            // refreshes notifications.
            if (_previousAction == NavigationAction.ChatDetails && !IsCachingInProgress)
            {
                LoadData();
            }
            else
            {
                // Show last message response in chat entry
                UpdateNotifications();
            }

            base.ViewAppeared();
        }

        public override void Dispose()
        {
            // Both handlers must be detached, or ChatBLL would keep calling into this instance.
            ServiceAccessor.ChatBLL.CachedIds.CollectionChanged -= CachingStatusChanged;
            ServiceAccessor.ChatBLL.CachingCompleted -= CachingCompleted;
            base.Dispose();
        }
        #endregion
    }
}
