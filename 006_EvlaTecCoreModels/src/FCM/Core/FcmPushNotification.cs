/*
 * Base for push notifications. The type and send time are fixed at construction through get-only
 * properties, and subclasses add their payload fields.
 */
using System;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Models;

namespace EvlaTec.Core.Models.FCM.Core
{
    public abstract class FcmPushNotification : IPushNotification
    {
        public FcmPushNotificationType MessageType { get; }
        public DateTime SentOn { get; }

        public FcmPushNotification(FcmPushNotificationType notificationType, DateTime sentOn)
        {
            SentOn = sentOn;
            MessageType = notificationType;
        }
    }
}
