/*
 * Declares the chat message operations: adding or marking messages from push notifications,
 * marking fetched messages read, sending a message, and an event raised with an int on delivery.
 */
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.FCM;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvlaTec.Core.BLL.Chat
{
    public interface IChatMessagesBLL
    {
        event EventHandler<int> AppSpedUserChatMessageDelivered;

        ChatMessageEntity AddWebSpedMessageToPartner(ChatMessageFcmPushNotification chatNotification);

        bool MarkAppSpedMessageAsRead(ChatMessageFcmPushNotification chatNotification);

        Task MarkWebSpedMessagesAsReadAsync(IEnumerable<ChatMessageEntity> messageEntities);

        void SendMessage(ChatMessageEntity chatMessageEntity);
    }
}
