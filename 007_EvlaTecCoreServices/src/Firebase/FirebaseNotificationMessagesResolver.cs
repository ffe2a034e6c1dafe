/*
 * Turns the key/value payload of a Firebase push notification into a typed notification object.
 * Resolve reads the MessageType entry, JSON-deserializes it into the notification type enum, and
 * dispatches to a builder for chat messages or for tour updates. Any other type, or a payload
 * without MessageType, yields null. Each builder parses individual fields from their string form
 * with JSON deserialization; if a field is missing or malformed, it logs the error and returns
 * null instead of throwing.
 */
using EvlaTec.Core.BLL;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models.FCM;
using EvlaTec.Core.Models.FCM.Core;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Net;

using Xamarin.Forms;

namespace EvlaTec.Core.Services.Firebase
{
    public class FirebaseNotificationMessagesResolver
    {
        private WebApiBLL m_WebApiBll;

        public FirebaseNotificationMessagesResolver()
        {
            m_WebApiBll = DependencyService.Get<WebApiBLL>();
        }

        public FcmPushNotification Resolve(IDictionary<string, object> data, out FcmPushNotificationType messageType)
        {
            // The out parameter stays None unless a MessageType entry exists. Once that entry has
            // been parsed, the out parameter keeps the parsed type even when the returned object
            // is null.
            messageType = FcmPushNotificationType.None;

            if (data.TryGetValue("MessageType", out object mes))
            {
                // The value must be a string. Any other type makes this cast throw, and Resolve
                // does not catch it.
                string messageTypeStr = (string)mes;

                // The string is parsed as JSON, so it must be a JSON value such as a quoted enum
                // name or a number.
                FcmPushNotificationType messageTypeConverted = messageType = JsonConvert.DeserializeObject<FcmPushNotificationType>(messageTypeStr);
                switch (messageTypeConverted)
                {
                    case FcmPushNotificationType.User_Sent_New_Message:
                    case FcmPushNotificationType.Received_Message_was_Added_to_Eventlog:
                        return CreateChatMessage(data, messageType);
                    
                    case FcmPushNotificationType.Tour_was_updated:
                        return CreateTourNotification(data, messageType);
                    
                    default:
                        return null;
                }
            }
            
            return null;
        }

        private ChatMessageFcmPushNotification CreateChatMessage(IDictionary<string, object> data, FcmPushNotificationType notificationType)
        {
            ChatMessageFcmPushNotification pushNotification = null;
            try
            {

                // Each lookup uses the indexer, so a missing key throws KeyNotFoundException and
                // lands in the catch below, as does a value that is not valid JSON for its target
                // type.
                int msgId = JsonConvert.DeserializeObject<int>(data["WebSpedChatMessageId"].ToString());
                // For Received_Message_was_Added_to_Eventlog, the sender and the URL-decoded
                // message text come from the payload. For User_Sent_New_Message, the sender is the
                // current web API user and the text stays null.
                DateTime dateTime = JsonConvert.DeserializeObject<DateTime>(data["SentOn"].ToString());

                /*
                 * WebAPI sends MessageText encoded
                 * from sender to receiver also sends MessageText
                 * from receiver to sender doesn't send MessageText    
                 */

                pushNotification = new ChatMessageFcmPushNotification(notificationType, dateTime)
                {
                    WebSpedChatMessageId = msgId,
                    SenderId = notificationType == FcmPushNotificationType.Received_Message_was_Added_to_Eventlog ? JsonConvert.DeserializeObject<string>(data["SenderId"].ToString()) : m_WebApiBll.UserID,
                    ReceiverId = JsonConvert.DeserializeObject<string>(data["ReceiverId"].ToString()),
                    MessageText = notificationType == FcmPushNotificationType.Received_Message_was_Added_to_Eventlog ? JsonConvert.DeserializeObject<string>(WebUtility.UrlDecode(data["MessageText"].ToString())) : null,
                    IsRead = JsonConvert.DeserializeObject<bool>(data["IsRead"].ToString())
                };
            }
            catch (Exception ex)
            {
                IEventLogger eventLogger = DependencyService.Get<IEventLogger>();
                // Only the inner message is logged; the original exception and its stack trace are
                // not kept.
                eventLogger.Error(new Exception("FirebaseNotificationMessagesResolver: CreateChatMessage; Ex: " + ex.Message));
            }
            return pushNotification;
        }

        private RouteFcmPushNotification CreateTourNotification(IDictionary<string, object> data, FcmPushNotificationType notificationType)
        {
            RouteFcmPushNotification pushNotification = null;
            try
            {
                // Tour id, tour number and send time are all required; any missing or malformed
                // one leaves the result null.
                int tourId = JsonConvert.DeserializeObject<int>(data["TourId"].ToString());
                int tourNo = JsonConvert.DeserializeObject<int>(data["TourNo"].ToString());
                DateTime dateTime = JsonConvert.DeserializeObject<DateTime>(data["SentOn"].ToString());

                pushNotification = new RouteFcmPushNotification(notificationType, dateTime)
                {
                    TourId = tourId,
                    TourNo = tourNo
                };
            }
            catch (Exception ex)
            {
                IEventLogger eventLogger = DependencyService.Get<IEventLogger>();
                eventLogger.Error(new Exception("FirebaseNotificationMessagesResolver: CreateTourNotification; Ex: " + ex.Message));
            }
            return pushNotification;
        }
    }
}
