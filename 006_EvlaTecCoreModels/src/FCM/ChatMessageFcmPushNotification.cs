/*
 * Carries a chat message push notification: message id, sender, receiver, text and read flag. Type
 * and send time come from the base constructor.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Models;
using EvlaTec.Core.Models.FCM.Core;
using System;

namespace EvlaTec.Core.Models.FCM
{
    public class ChatMessageFcmPushNotification : FcmPushNotification, IChatMessagePushNotification
    {
        public int WebSpedChatMessageId { get; set; }
        public string SenderId { get; set; }
        public string ReceiverId { get; set; }
        public string MessageText { get; set; }
        public bool IsRead { get; set; }

        public ChatMessageFcmPushNotification(FcmPushNotificationType notificationType, DateTime sentOn) : base(notificationType, sentOn) { }
    }
}
