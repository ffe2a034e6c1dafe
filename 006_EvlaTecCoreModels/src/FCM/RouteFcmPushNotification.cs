/*
 * Carries a route push notification identifying a tour by TourId and TourNo. Type and send time go
 * to the base.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Models;
using EvlaTec.Core.Models.FCM.Core;
using System;

namespace EvlaTec.Core.Models.FCM
{
    public class RouteFcmPushNotification : FcmPushNotification, IRoutePushNotification
    {
        public int TourId { get; set; }

        public int TourNo { get; set; }

        public RouteFcmPushNotification(FcmPushNotificationType notificationType, DateTime sentOn) : base(notificationType, sentOn) { }
    }
}
