/*
 * Stores one chat message in the chat database, linked to its partner by
 * AppSpedChatPartnerEntityId and carrying the partner's AppSpedWebApiEntityId.
 * CreateAppSpedMessage builds a new unread, unsynchronized message from a partner, and
 * IsAppSpedUserMessage compares a user id with SenderId.
 */
using System;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Chat
{
    [DatabaseMapping(EntitiesConstants.AppSpedChatDatabase)]
    public class ChatMessageEntity : WebApiBoundedBaseEntity
    {
        public int AppSpedChatPartnerEntityId { get; set; }

        /// <summary>
        /// Skipped by the SQLite mapping; only AppSpedChatPartnerEntityId above is persisted.
        /// </summary>
        [Ignore]
        public ChatPartnerEntity AppSpedChatPartnerEntity { get; set; }
        [NotNull]
        public DateTime CreatedOn { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int WebSpedChatMessageId { get; set; }

        [JsonConverter(typeof(WebStringJsonConverter))]
        public string MessageText { get; set; }

        public bool IsRead { get; set; }

        public string SenderId { get; set; }

        public bool IsMessageTextSynchronizedWithWebApi { get; set; }

        public bool IsAppSpedUserMessage(string userId)
        {
            // Ordinal string equality, so a null userId matches only when SenderId is also null.
            return userId == SenderId;
        }

        public static ChatMessageEntity CreateAppSpedMessage(
            ChatPartnerEntity chatPartner,
            string message,
            string userId)
        {
            // Stamps local time from DateTime.Now and reads both ids from chatPartner, so a null
            // chatPartner throws here.
            return new ChatMessageEntity
                       {
                           CreatedOn = DateTime.Now,
                           AppSpedChatPartnerEntity = chatPartner,
                           AppSpedChatPartnerEntityId = chatPartner.EvlaTecId,
                           MessageText = message,
                           SenderId = userId,
                           IsMessageTextSynchronizedWithWebApi = false,
                           AppSpedWebApiEntityId = chatPartner.AppSpedWebApiEntityId,
                           IsRead = false
                       };
        }
    }
}
