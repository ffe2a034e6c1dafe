/*
 * Connects the Firebase push-notification plugin to the app. Start saves the current device token
 * and subscribes to the plugin's error, notification and token-refresh events. Each refreshed
 * token is saved through FirebaseDataBLL. Each incoming data payload is turned into a typed
 * notification by the messages resolver and raised again as one of three events, chosen by the
 * resolved type. Stop removes the subscriptions. The Initialized flag keeps repeated Start or Stop
 * calls from attaching or detaching the handlers twice.
 */
using EvlaTec.Core.BLL;
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models.Entities.Firebase;
using EvlaTec.Core.Models.FCM;
using EvlaTec.Core.Models.FCM.Core;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace EvlaTec.Core.Services.Firebase
{

    public class FirebaseNotificationsService
    {

        #region Construtor

        /// <summary>
        /// The plugin instance comes from CrossFirebasePushNotification.Current and is shared
        /// across the process, so setting NotificationHandler to null here affects every user of
        /// the plugin.
        /// </summary>
        public FirebaseNotificationsService()
        {
            m_MessagesResolver = new FirebaseNotificationMessagesResolver();
            m_FirebaseDataBll = DependencyService.Get<FirebaseDataBLL>();
            m_FirebasePushNotification = CrossFirebasePushNotification.Current;
            m_FirebasePushNotification.NotificationHandler = null;
        }

        #endregion

        #region Interfaces públicas

        public event EventHandler<ChatMessageFcmPushNotification> WebSpedChatMessageArrived;
        public event EventHandler<ChatMessageFcmPushNotification> AppSpedChatMessageReaden;
        public event EventHandler<RouteFcmPushNotification> WebSpedRouteNotificationArrived;

        public bool Initialized { get; private set; }

        /// <summary>
        /// Calling Start again does nothing until Stop has been called. Without this guard, each
        /// handler would be attached twice and every notification would raise its event twice.
        /// </summary>
        public void Start()
        {
            if (!Initialized)
            {
                // A null or empty token is not saved. Tokens issued later reach
                // InsertFirebaseToken through OnTokenRefresh once the subscription below is in
                // place.
                if (!m_FirebasePushNotification.Token.IsNullOrEmpty())
                {
                    InsertFirebaseToken(m_FirebasePushNotification.Token);
                }

                m_FirebasePushNotification.OnNotificationError += OnNotificationError;
                m_FirebasePushNotification.OnNotificationReceived += OnNotificationReceived;
                m_FirebasePushNotification.OnTokenRefresh += OnTokenRefresh;
                Initialized = true;
            }
        }

        /// <summary>
        /// Detaches the same three handlers that Start attached. Start can be called again
        /// afterwards.
        /// </summary>
        public void Stop()
        {
            if (Initialized)
            {
                m_FirebasePushNotification.OnNotificationError -= OnNotificationError;
                m_FirebasePushNotification.OnNotificationReceived -= OnNotificationReceived;
                m_FirebasePushNotification.OnTokenRefresh -= OnTokenRefresh;
                Initialized = false;
            }
        }

        #endregion

        #region Métodos privados

        private void OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            InsertFirebaseToken(e.Token);
        }

        private void OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
            ProcessIncomingNotification(e.Data);
        }

        private void OnNotificationError(object source, FirebasePushNotificationErrorEventArgs e)
        {
            // The plugin's error supplies only a message, so it is wrapped in an Exception to
            // match the logger's Error signature.
            DependencyService.Get<IEventLogger>().Error(new Exception(e.Message), nameof(OnNotificationError));
        }

        private void InsertFirebaseToken(string token)
        {
            // Every call inserts a new entity, whether it comes from Start or from a token
            // refresh.
            FirebaseTokenEntity firebaseToken = new FirebaseTokenEntity(token);
            m_FirebaseDataBll.Insert(firebaseToken);
        }

        /// <summary>
        /// Empty or null payloads are dropped before reaching the resolver. A payload the resolver
        /// cannot map (null result or a throw) raises no event and is logged.
        /// </summary>
        private void ProcessIncomingNotification(IDictionary<string, object> data, [CallerMemberName]string callerName = null)
        {
            if(data != null && data.Count > 0)
            {
                FcmPushNotification notification = null;
                // If Resolve throws, notificationType stays None, but notification is also null,
                // so the dropped-payload branch below handles it.
                FcmPushNotificationType notificationType = FcmPushNotificationType.None;
                try
                {
                    notification = m_MessagesResolver.Resolve(data, out notificationType);
                }
                catch (Exception ex)
                {
                    DependencyService.Get<IEventLogger>().Error(ex, nameof(ProcessIncomingNotification));
                }

                if (notification == null)
                {
                    // The payload's MessageType entry is logged if present, otherwise "none". For
                    // example, an unmapped payload with MessageType "X" logs "Push notification
                    // dropped, MessageType: X".
                    DependencyService.Get<IEventLogger>().Warning("Push notification dropped, MessageType: " + (data.TryGetValue("MessageType", out object type) ? type : "none"), nameof(ProcessIncomingNotification));
                }
                else
                {
                    // A type not listed here, including None, raises no event and logs nothing.
                    switch (notificationType)
                    {
                        case FcmPushNotificationType.CHAT_MESSAGE:
                            WebSpedChatMessageArrived?.Invoke(this, notification as ChatMessageFcmPushNotification);
                            break;
                        // Read receipts use the same ChatMessageFcmPushNotification payload type
                        // as incoming chat messages.
                        case FcmPushNotificationType.MESSAGE_READEN:
                            AppSpedChatMessageReaden?.Invoke(this, notification as ChatMessageFcmPushNotification);
                            break;
                        case FcmPushNotificationType.ROUTE:
                            WebSpedRouteNotificationArrived?.Invoke(this, notification as RouteFcmPushNotification);
                            break;
                    }
                }
            }
        }

        #endregion

        #region Variáveis internas

        /// <summary>
        /// Created once per service instance in the constructor and reused for every payload.
        /// </summary>
        private FirebaseNotificationMessagesResolver m_MessagesResolver;

        private FirebaseDataBLL m_FirebaseDataBll;

        /// <summary>
        /// Holds the shared plugin instance. The same reference must be used in Start and Stop so
        /// that the handlers can be removed.
        /// </summary>
        private IFirebasePushNotification m_FirebasePushNotification;

        #endregion

    }

}
