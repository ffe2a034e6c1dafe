/*
 * Keeps unseen chat and route push notifications in two lists and reacts to the Firebase service's
 * events once StartListening has subscribed. Initialize must be called first, because every
 * handler goes through the stored ServiceAccessor. Events are handled on the main thread. A chat
 * message for the conversation that is open is appended in place. Anything else is queued, then
 * either posted as a device notification in the background or pushed to handlers and the main page
 * tiles in the foreground.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.FCM;
using EvlaTec.Core.Services.Firebase;

using EvlaTec.Interfaces.Helpers;
using EvlaTec.Interfaces.ViewModels;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;
using EvlaTec.Views;

namespace EvlaTec.Helpers
{
    /// <summary>
    /// Keeps the chat and route push notifications that the user has not seen yet. In the
    /// background they are posted as device notifications; in the foreground they go straight to
    /// the pages.
    /// </summary>
    public class NotificationManager : INotificationManager
    {
        /// <summary>
        /// The getters hand out these lists by reference. Their combined count decides the toolbar
        /// indicators.
        /// </summary>
        private readonly List<ChatMessageFcmPushNotification> _messageNotifications = new List<ChatMessageFcmPushNotification>();
        private readonly List<RouteFcmPushNotification> _routeNotifications = new List<RouteFcmPushNotification>();
        private ServiceAccessor _serviceAccessor;
        private FirebaseNotificationsService _notificationsService;

        public void Initialize(ServiceAccessor accessor)
        {
            _serviceAccessor = accessor;
        }

        public List<ChatMessageFcmPushNotification> GetMessageNotifications()
        {
            return _messageNotifications;
        }

        public IEnumerable<ChatMessageFcmPushNotification> GetMessageNotifications(string senderId)
        {
            return _messageNotifications.Where(p => p.SenderId == senderId);
        }

        public List<RouteFcmPushNotification> GetRouteNotifications()
        {
            return _routeNotifications;
        }

        public void RemoveBackgroundNotifications()
        {
            _serviceAccessor.NotificationLauncher.RemoveAllNotifications();
        }

        public void RemoveRouteNotifications()
        {
            _routeNotifications.Clear();
            // The indicators are recalculated after every removal, so they turn off once both
            // lists are empty.
            UpdateIndicators();
        }

        public void RemoveUnreadMessages(string senderId)
        {
            _messageNotifications.RemoveAll(p => p.SenderId == senderId);
            UpdateIndicators();
        }

        public void RestoreForegroundNotifications()
        {
            // Calls UpdateNotifications on every page and popup view model that implements
            // INotificationHandler, working from a ToList snapshot.
            _serviceAccessor.NavigationManager.GetAllViewModels().OfType<INotificationHandler>()
                .Concat(_serviceAccessor.NavigationManager.GetAllPopupViewModels().OfType<INotificationHandler>())
                .ToList().ForEach(p => p.UpdateNotifications());
            UpdateIndicators();
        }

        /// <summary>
        /// Subscribes once; a second call while listening does nothing.
        /// </summary>
        public void StartListening()
        {
            // A non-null _notificationsService doubles as the is-listening flag.
            if (_notificationsService != null)
            {
                return;
            }

            _notificationsService = DependencyService.Get<FirebaseNotificationsService>();
            _notificationsService.WebSpedChatMessageArrived += OnChatMessageArrived;
            _notificationsService.AppSpedChatMessageReaden += OnChatMessageRead;
            _notificationsService.WebSpedRouteNotificationArrived += OnRouteNotificationArrived;
        }

        public void StopListening()
        {
            if (_notificationsService == null)
            {
                return;
            }

            _notificationsService.WebSpedChatMessageArrived -= OnChatMessageArrived;
            _notificationsService.AppSpedChatMessageReaden -= OnChatMessageRead;
            _notificationsService.WebSpedRouteNotificationArrived -= OnRouteNotificationArrived;
            // Clearing it lets a later StartListening fetch the service and subscribe again.
            _notificationsService = null;
        }

        public void NotifyMainViewModel()
        {
            (_serviceAccessor.NavigationManager.GetPage(NavigationAction.Main)?.ViewModel as MainPageViewModel)?.RefreshActionTiles();
        }

        private bool IsInBackground => _serviceAccessor.NavigationManager.CurrentAction == NavigationAction.None_Background;

        private void OnChatMessageArrived(object sender, ChatMessageFcmPushNotification notification)
        {
            // Stored first, so the conversation holds the message whichever page shows it; null
            // when the sender is unknown or the message is already stored.
            ChatMessageEntity message = _serviceAccessor.ChatMessageBLL.AddWebSpedMessageToPartner(notification);

            // The storage call above runs on the thread that raised the event, while everything
            // below touches pages and so runs on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                var details = _serviceAccessor.NavigationManager.GetPage(NavigationAction.ChatDetails)?.ViewModel as ChatDetailsViewModel;

                // The message is applied in place only in the foreground, only when it was stored,
                // only while chat details are current, and only when the sender matches. For
                // example, a message from another sender while details are open falls through and
                // is queued.
                if (!IsInBackground && message != null && _serviceAccessor.NavigationManager.CurrentAction == NavigationAction.ChatDetails && details?.SenderId == notification.SenderId)
                {
                    // The entity list and the displayed view models both get the message, which is
                    // then marked read and scrolled to. Returning here keeps it out of the unseen
                    // list.
                    details.Conversation.ConversationEntity.Messages?.Add(message);
                    var messageViewModel = new ChatMessageViewModel(message, details.Messages.LastOrDefault(), _serviceAccessor);
                    details.Messages.Add(messageViewModel);
                    details.SetWebSpedMessageAsRead(message);
                    (_serviceAccessor.NavigationManager.GetPage(NavigationAction.ChatDetails) as ChatDetailsPageView)?.ScrollListviewToEnd(messageViewModel);
                    return;
                }

                // The notification is queued even when message is null, so it still counts.
                _messageNotifications.Add(notification);

                var chat = _serviceAccessor.NavigationManager.GetPage(NavigationAction.Chat)?.ViewModel as ChatPageViewModel;
                // The chat list is updated only for a stored message whose sender already has a
                // conversation there.
                if (message != null && chat != null && chat.Conversations.Any(p => p.ConversationEntity.SenderId == message.SenderId))
                {
                    chat.UpdateConversation(message);
                }

                if (IsInBackground)
                {
                    _serviceAccessor.NotificationLauncher.DisplayNotification(notification, message != null);
                }
                else
                {
                    RestoreForegroundNotifications();
                    NotifyMainViewModel();
                }
            });
        }

        private void OnChatMessageRead(object sender, ChatMessageFcmPushNotification notification)
        {
            // A read receipt updates storage and then any open chat details page. Nothing is
            // queued and the indicators stay as they are.
            _serviceAccessor.ChatMessageBLL.MarkAppSpedMessageAsRead(notification);

            Device.BeginInvokeOnMainThread(() =>
            {
                (_serviceAccessor.NavigationManager.GetPage(NavigationAction.ChatDetails)?.ViewModel as ChatDetailsViewModel)?.SetAppSpedMessagesAsRead(notification.WebSpedChatMessageId);
            });
        }

        private void OnRouteNotificationArrived(object sender, RouteFcmPushNotification notification)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Route notifications are always queued and never applied in place.
                _routeNotifications.Add(notification);

                if (IsInBackground)
                {
                    // The device notification shows the running total. For example, three queued
                    // route notifications give "3 " followed by the text returned for a count of
                    // 3.
                    int count = _routeNotifications.Count;
                    string text = NotificationCountConverter.Convert(count, NavigationAction.PushGalleryPhotosPage, _serviceAccessor.LocalizationManager);
                    _serviceAccessor.NotificationLauncher.DisplayNotification(notification, $"{count} {text}");
                }
                else
                {
                    RestoreForegroundNotifications();
                    NotifyMainViewModel();
                }
            });
        }

        /// <summary>
        /// Lights the toolbar indicator on every page whose menu is enabled while any notification
        /// is open, and clears it when none is left.
        /// </summary>
        private void UpdateIndicators()
        {
            // For example, 0 messages and 1 route notification give true.
            bool hasNotifications = _messageNotifications.Count + _routeNotifications.Count > 0;

            foreach (var viewModel in _serviceAccessor.NavigationManager.GetAllViewModels().Where(p => p?.ToolbarViewModel != null))
            {
                // While notifications are open, only toolbars with an enabled menu button light
                // up. Once none are left, every toolbar is cleared.
                if (viewModel.ToolbarViewModel.IsMenuButtonEnabled || !hasNotifications)
                {
                    viewModel.ToolbarViewModel.IsNotificationIndicatorActive = hasNotifications;
                }
            }
        }
    }
}
