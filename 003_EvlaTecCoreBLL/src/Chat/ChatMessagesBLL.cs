/*
 * Keeps the local chat message store and the web service in step. Outgoing messages from the
 * current user go through the inherited Insert, which tries the web service in the background and
 * then writes the message to the local database. Incoming messages and read receipts arrive as
 * push notifications and are applied to the local database only. The inherited sync loop re-sends
 * the user's own messages that are not yet on the server and marks partner messages as read on the
 * server. When a send succeeds, the server id is stored and AppSpedUserChatMessageDelivered is
 * raised.
 */
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.DAL.Database.Chat;
using EvlaTec.Core.DAL.Web.Chat;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.FCM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Chat
{
    /// <summary>
    /// Provides chat and its messages related methods.
    /// </summary>
    [Guid("976DC850-5271-4321-9E89-DF2BE69CC8A6")]
    public class ChatMessagesBLL : SynchronizableContentBLL<ChatMessageEntity>, IChatMessagesBLL
    {
        private ChatPartnerDatabaseDAL m_ChatPartnerDatabaseDal;
        private WebApiBLL m_WebApiBll;
        private IEventLogger m_EventLogger;
        private IWebApiConnectivity m_WebApiConnectivity;

        /// <summary>
        /// The casts use "as", so each is null if the base DAL is another type; the constructor
        /// passes exactly these two types.
        /// </summary>
        private ChatMessageWebDAL ChatMessageWebDal => WebDal as ChatMessageWebDAL;
        private ChatMessageDatabaseDAL ChatMessageDatabaseDal => DatabaseDal as ChatMessageDatabaseDAL;

        /// <summary>
        /// Raised when a message of the AppSped user was delivered. The event parameter is the EvlaTecId of message.
        /// </summary>
        public event EventHandler<int> AppSpedUserChatMessageDelivered;

        /// <summary>
        /// WebApiBLL must already be registered with DependencyService, because the constructor
        /// reads it at once to wire the unauthorized handler.
        /// </summary>
        public ChatMessagesBLL() : base(new ChatMessageDatabaseDAL(), new ChatMessageWebDAL())
        {
            m_ChatPartnerDatabaseDal = new ChatPartnerDatabaseDAL();

            m_WebApiBll = DependencyService.Get<WebApiBLL>();
            m_WebApiConnectivity = DependencyService.Get<IWebApiConnectivity>();
            m_EventLogger = DependencyService.Get<IEventLogger>();

            // Any unauthorized web response from the message DAL goes to the shared WebApiBLL
            // handler.
            WebDal.OnUnauthorized = m_WebApiBll.HandleUnauthorizedResponse;
        }

        /// <summary>
        /// Sends a message by the sender mentioned at SenderId in the ChatMessageEntity object.
        /// </summary>
        /// <param name="chatMessageEntity"> contains senderID, messageText, createdOn, and chatPartnerId.</param>
        public void SendMessage(ChatMessageEntity chatMessageEntity)
        {
            try
            {
                // Only messages whose sender is the current user may be sent this way; other
                // messages are rejected.
                if (!chatMessageEntity.IsAppSpedUserMessage(m_WebApiBll.UserID))
                {
                    throw new InvalidOperationException("The object needs to have the same senderId as the current user id.");
                }

                Insert(chatMessageEntity);
            }
            catch (Exception ex)
            {
                // Every failure, including the sender check, is logged here and not rethrown, so
                // the caller gets no signal that the message was dropped.
                m_EventLogger.Error(ex, nameof(ChatMessagesBLL));
            }
        }


        /// <summary>
        /// Marks all web sped sent messages from partner as read.
        /// </summary>
        public async Task MarkWebSpedMessagesAsReadAsync(IEnumerable<ChatMessageEntity> messageEntities)
        {
            try
            {
                bool markOnWebSpedAsRead = false;

                // The filter keeps partner messages that are not yet read. It is lazy, so it runs
                // again each time readMessages is enumerated.
                IEnumerable<ChatMessageEntity> readMessages = messageEntities.Where(s => !s.IsAppSpedUserMessage(m_WebApiBll.UserID) && !s.IsRead);

                // When the web service is unreachable, markOnWebSpedAsRead stays false. The local
                // update still runs, with that false flag.
                if (m_WebApiConnectivity.IsWebServiceReachable)
                {
                    var webApiResult = await ChatMessageWebDal.MarkMessagesAsReadAsync(readMessages);
                    markOnWebSpedAsRead = webApiResult.Success;
                }

                // The local row is updated in every case, and the flag records whether the web
                // call succeeded.
                ChatMessageDatabaseDal.UpdateIsReadStatusByWebSpedId(readMessages, markOnWebSpedAsRead);

            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatMessagesBLL));
            }
        }

        /// <summary>
        /// Applies a read receipt from a push notification to the local row found by its web id. It
        /// returns false when the update fails or throws.
        /// </summary>
        public bool MarkAppSpedMessageAsRead(ChatMessageFcmPushNotification chatNotification)
        {
            bool success = false;

            try
            {
                success = ChatMessageDatabaseDal.UpdateIsReadStatusByWebSpedId(chatNotification.WebSpedChatMessageId, chatNotification.IsRead);
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatMessagesBLL));
            }

            return success;
        }

        /// <summary>
        /// Stores an incoming partner message from a push notification. It returns null when the
        /// sender is not a known partner, when the partner already has that web message id, or when
        /// an error occurs.
        /// </summary>
        public ChatMessageEntity AddWebSpedMessageToPartner(ChatMessageFcmPushNotification chatNotification)
        {
            ChatMessageEntity addedEntity = null;

            try
            {
                ChatPartnerEntity partner = m_ChatPartnerDatabaseDal.GetPartnerBySenderId(chatNotification.SenderId);

                if (partner == null)
                {
                    return null;
                }

                // This check keeps a notification that arrives twice from creating a duplicate
                // row.
                if (ChatMessageDatabaseDal.CheckIfPartnerHasMessage(partner.EvlaTecId, chatNotification.WebSpedChatMessageId))
                {
                    return null;
                }

                // The message is marked as already synchronized because its text came from the
                // server, so the sync loop will not upload it.
                ChatMessageEntity message = new ChatMessageEntity
                {
                    CreatedOn = chatNotification.SentOn,
                    IsRead = chatNotification.IsRead,
                    IsMessageTextSynchronizedWithWebApi = true,
                    WebSpedChatMessageId = chatNotification.WebSpedChatMessageId,
                    MessageText = chatNotification.MessageText,
                    SenderId = chatNotification.SenderId,
                    AppSpedChatPartnerEntityId = partner.EvlaTecId,
                    AppSpedWebApiEntityId =  partner.AppSpedWebApiEntityId
                };

                ChatMessageDatabaseDal.Create(message);
                addedEntity = message;

            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatMessagesBLL));
            }

            return addedEntity;
        }

        protected override IReadOnlyList<ChatMessageEntity> GetDataToSynchronize()
        {
            IReadOnlyList<ChatMessageEntity> entites = null;

            try
            {
               // On failure null is returned; the base sync loop then fails on it and logs the
               // error.
               entites = ChatMessageDatabaseDal.ReadNotSynchronizedMessages();
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatMessagesBLL));
            }

            return entites;
        }


        /// <summary>
        /// The two steps work on different messages. The text upload applies only to the user's own
        /// messages, and the read-status step applies only to partner messages. The method returns
        /// false in every path, so the inherited Insert always also writes the message to the local
        /// database.
        /// </summary>
        protected override async Task<bool> SynchronizeSingleEntityAsync(ChatMessageEntity entity, bool deleteAfterSuccesfulSync)
        {
            try
            {
                await ProcessMessageSynchronizationAsync(entity);
                await ProcessReadStatusSynchronizationAsync(entity);
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatMessagesBLL));
            }

            return false;
        }

        private async Task ProcessReadStatusSynchronizationAsync(ChatMessageEntity chatMessage)
        {
            try
            {
                if (!chatMessage.IsAppSpedUserMessage(m_WebApiBll.UserID) && !chatMessage.IsRead)
                {

                    OperationResult<string> result = await ChatMessageWebDal.MarkMessageAsReadenAsync(chatMessage);
                    // The local flag is set to match the web result, so a failed call leaves the
                    // message unread and it is tried again on the next sync.
                    chatMessage.IsRead = result.Success;

                    if (chatMessage.IsRead)
                    {
                        ChatMessageDatabaseDal.UpdateIsReadStatusByAppSpedId(chatMessage.EvlaTecId, chatMessage.IsRead);
                    }
                    else
                    {
                        EventLogger.Warning($"Synchronization IsRead Property of Entity Type: {typeof(ChatMessageEntity)} with ID={chatMessage?.EvlaTecId}. The reason is: {result.ResultRaport}", nameof(ProcessReadStatusSynchronizationAsync));
                    }
                }
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatMessagesBLL));
            }
        }

        /// <summary>
        /// Uploads one of the user's own messages that is not yet on the server. On success it
        /// saves the server id locally and announces delivery.
        /// </summary>
        private async Task ProcessMessageSynchronizationAsync(ChatMessageEntity chatMessage)
        {
            try
            {
                if (chatMessage.IsAppSpedUserMessage(m_WebApiBll.UserID) && !chatMessage.IsMessageTextSynchronizedWithWebApi)
                {
                    OperationResult<int> operationResult = await ChatMessageWebDal.SendMessageAsync(chatMessage);
                    chatMessage.IsMessageTextSynchronizedWithWebApi = operationResult.Success;

                    if (chatMessage.IsMessageTextSynchronizedWithWebApi)
                    {
                        // The web call returns the server-side message id, which later read
                        // receipts use to find this row.
                        chatMessage.WebSpedChatMessageId = operationResult.Result;
                        DatabaseDal.Update(chatMessage);
                        NotifyAppSpedUserAboutDeliveredStatus(chatMessage);
                    }
                    else
                    {
                        EventLogger.Warning($"Synchronization Entity Type: {typeof(ChatMessageEntity)} with ID={chatMessage?.EvlaTecId}. The reason is: {operationResult.ResultRaport}", nameof(ProcessMessageSynchronizationAsync));
                    }
                }
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatMessagesBLL));
            }
        }

        /// <summary>
        /// Handlers are invoked on a thread-pool thread, so UI subscribers have to marshal back to
        /// the main thread themselves.
        /// </summary>
        private void NotifyAppSpedUserAboutDeliveredStatus(ChatMessageEntity entity)
        {
            Task.Run(()
                =>
                {
                    AppSpedUserChatMessageDelivered?.Invoke(this, entity.EvlaTecId);
                });
        }
    }
}
