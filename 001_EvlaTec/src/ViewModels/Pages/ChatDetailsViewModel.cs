/*
 * Shows one chat conversation, passed in as a ConversationViewModel when the page is reached from
 * the chat list. Loading rebuilds Messages from that conversation's entities in creation order and
 * marks unread messages from the other side as read in the background. It then removes that
 * sender's notifications and sets the toolbar title. Sending builds an entity, adds it to the
 * stored and displayed lists, clears the input and hands it to ChatMessageBLL. Delivery events
 * from ChatMessageBLL are subscribed at construction and removed in Dispose; they turn on the sent
 * indicator of the matching message. Conversation must be set before LoadParameters or SendMessage
 * run, since both dereference it.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Extensions;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Pages
{
    public class ChatDetailsViewModel : ViewModelBase
    {
        private ChatMessageViewModel _selectedMessage;
        private ObservableCollection<ChatMessageViewModel> _messages = new ObservableCollection<ChatMessageViewModel>();
        /// <summary>
        /// Empty until a conversation is loaded; ClearNotifications uses it to find which sender's
        /// notifications to remove.
        /// </summary>
        private string _senderId = string.Empty;
        private string _userMessage = string.Empty;

        public ChatDetailsViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        /// <summary>
        /// Command Objects - TIED to UI EVENTS SO WE CAN KEEP ALL OUR BUSINESS LOGIC IN VIEWMODELS
        /// </summary>
        #region "Command Objects"

        public ICommand SendMessageCommand { get; private set; }

        /// <summary>
        /// AddEntitiesAsViewModels assigns a new collection on every load, so the setter raises the
        /// change that lets bindings pick up the replacement.
        /// </summary>
        public ObservableCollection<ChatMessageViewModel> Messages
        {
            get { return _messages; }
            set
            {
                _messages = value;
                OnPropertyChanged(nameof(Messages));
            }
        }

        public ConversationViewModel Conversation { get; private set; }

        public ChatMessageViewModel SelectedMessage
        {
            get { return _selectedMessage; }
            set { _selectedMessage = value; }
        }

        /// <summary>
        /// Null until a conversation is set; it is computed, so RefreshProperties raises its change
        /// after each load.
        /// </summary>
        public string ConversationUser => Conversation?.ConversationEntity?.SenderFirstName;

        public string SenderId => _senderId;

        public string UserMessage
        {
            get { return _userMessage; }
            set
            {
                _userMessage = value;
                OnPropertyChanged(nameof(UserMessage));
                // The setter also raises CanExecuteSendMessage, because that value is derived from
                // the text and would otherwise go stale.
                OnPropertyChanged(nameof(CanExecuteSendMessage));
            }
        }

        /// <summary>
        /// False for empty text, including right after SendMessage resets UserMessage.
        /// </summary>
        public bool CanExecuteSendMessage => !UserMessage.IsNullOrEmpty();

        #endregion
        #region Lifecycle
        private void Initialize()
        {
            SendMessageCommand = new Command(SendMessage);

            // This subscription lasts the lifetime of the instance and is removed only in Dispose.
            ServiceAccessor.ChatMessageBLL.AppSpedUserChatMessageDelivered += AppSpedUserChatMessageDeliveredEvent;
        }

        private void LoadParameters()
        {
            AddEntitiesAsViewModels(Conversation.ConversationEntity.Messages);
            // Skipped while a read request from this view model is still running, so two batches
            // are not started at once.
            if (!IsBackgroundProcessingActive)
            {
                SetWebSpedMessagesAsRead(Messages);
            }
        }

        public void SetWebSpedMessageAsRead(ChatMessageEntity chatMessage)
        {
            // Set before the task starts so the flag is already true while the request is pending;
            // it is reset from the worker thread once the await finishes.
            IsBackgroundProcessingActive = true;
            // A single message is wrapped in a list so the same batch call can be used.
            var unreadMessages = new List<ChatMessageEntity>() { chatMessage };

            Task.Run(async () =>
            {
                await ServiceAccessor.ChatMessageBLL.MarkWebSpedMessagesAsReadAsync(unreadMessages);
                IsBackgroundProcessingActive = false;
            });
        }

        public void SetWebSpedMessagesAsRead(ObservableCollection<ChatMessageViewModel> messages)
        {
            IsBackgroundProcessingActive = true;
            // Only messages from the other side that are still unread are sent. Example: 5
            // messages, 2 sent from the app and 1 already read, leaves 2 entities. An empty list
            // is still passed on.
            var unreadMessages = messages.Where(p => (!p.IsAppSpedMessage && !p.ChatMessageEntity.IsRead)).Select((p) => p.ChatMessageEntity).ToList();

            Task.Run(async () =>
            {
                await ServiceAccessor.ChatMessageBLL.MarkWebSpedMessagesAsReadAsync(unreadMessages);
                IsBackgroundProcessingActive = false;
            });
        }

        public void SetAppSpedMessagesAsRead(int messageId)
        {
            // Matched by WebSpedChatMessageId. Only the first match is updated, and an id with no
            // message on screen is ignored.
            var msg = Messages.FirstOrDefault(p => p.ChatMessageEntity.WebSpedChatMessageId == messageId);

            if (msg != null)
            {
                msg.IsReadIndicatorVisible = true;
            }
        }

        private void ClearNotifications()
        {
            // Depends on _senderId, which AddEntitiesAsViewModels sets, so it has to run after
            // LoadParameters.
            ServiceAccessor.NotificationManager.RemoveUnreadMessages(SenderId);
        }

        private void RefreshProperties()
        {
            OnPropertyChanged(nameof(ConversationUser));
            // The same name is pushed to the toolbar, which is not bound to this property.
            ToolbarViewModel.DynamicTitle = ConversationUser;
        }

        private void SendMessage()
        {
            var newMessage = ChatMessageEntity.CreateAppSpedMessage(Conversation.ConversationEntity, UserMessage, ServiceAccessor.WebApiBLL.UserID);
            // If the conversation has no message list, the new message is still shown and sent,
            // but it is not added to the conversation entity.
            Conversation.ConversationEntity.Messages?.Add(newMessage);
            // The current last message is passed as the new item's predecessor before the new item
            // is appended.
            Messages.AddToRestrictedCollection(new ChatMessageViewModel(newMessage, Messages.LastOrDefault(), ServiceAccessor), CurrentAction);
            // Clearing the text also turns CanExecuteSendMessage off.
            UserMessage = string.Empty;
            // The message is sent only after it is on screen. The delivered event later finds it
            // by EvlaTecId.
            ServiceAccessor.ChatMessageBLL.SendMessage(newMessage);
        }

        private void AddEntitiesAsViewModels(List<ChatMessageEntity> messageEntities)
        {
            // A new collection is used rather than Clear, so the Messages setter notifies the
            // view.
            Messages = new ObservableCollection<ChatMessageViewModel>();
            // Set before the null check, so SenderId always belongs to the conversation shown.
            _senderId = Conversation.ConversationEntity.SenderId;

            if (messageEntities == null)
                return;

            // Entities are sorted oldest first and then limited by RestrictCollectionSize for the
            // current action. Each view model receives the one added before it, and the first
            // receives null.
            foreach (var entity in messageEntities.OrderBy(p => p.CreatedOn).RestrictCollectionSize(CurrentAction))
            {
                var viewModel = new ChatMessageViewModel(entity, Messages.LastOrDefault(), ServiceAccessor);
                Messages.Add(viewModel);
            }
        }

        private void AppSpedUserChatMessageDeliveredEvent(object sender, int e)
        {
            // The event value is the EvlaTecId of the delivered message; messages not on screen
            // are ignored.
            var msg = Messages.FirstOrDefault(p => p.ChatMessageEntity.EvlaTecId == e);

            if (msg != null)
            {
                msg.IsSentIndicatorVisible = true;
            }
        }
        #endregion
        #region Navigation Methods
        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            // Only navigation from the chat list carries a ConversationViewModel; other actions
            // leave the current conversation as it is.
            if (previousAction == NavigationAction.Chat)
            {
                Conversation = (ConversationViewModel)argument;
                LoadParameters();
                ClearNotifications();
                RefreshProperties();
            }

            // The base call always receives false for isBackAction, whatever value was passed in.
            base.OnNavigatedFrom(previousAction, argument, false);
        }

        public override void Dispose()
        {
            // Removing the handler stops ChatMessageBLL from calling into a disposed page.
            ServiceAccessor.ChatMessageBLL.AppSpedUserChatMessageDelivered -= AppSpedUserChatMessageDeliveredEvent;
            base.Dispose();
        }
        #endregion
    }
}
