/*
 * Push notification contracts. A base holds the message type and the send time; route
 * notifications add a tour id and number, and chat notifications add the sender, receiver, text
 * and read state.
 */
using System;
using EvlaTec.Core.Common.Enumes;

namespace EvlaTec.Core.Interfaces.Models
{
    public interface IPushNotification
    {
        FcmPushNotificationType MessageType { get; }
        DateTime SentOn { get; }
    }

    public interface IRoutePushNotification : IPushNotification
    {
        int TourId { get; set; }
        int TourNo { get; set; }
    }

    public interface IChatMessagePushNotification : IPushNotification
    {
        int WebSpedChatMessageId { get; set; }
        string SenderId { get; set; }
        string ReceiverId { get; set; }
        string MessageText { get; set; }
        bool IsRead { get; set; }
    }
}
