/*
 * Holds one chat partner in the chat database: sender id and names, the latest message text and an
 * unread flag, plus a messages list that SQLite skips. The name and text fields pass through
 * WebStringJsonConverter when Newtonsoft.Json reads or writes them.
 */
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace EvlaTec.Core.Models.Entities.Chat
{
    [DatabaseMapping(EntitiesConstants.AppSpedChatDatabase)]
    public class ChatPartnerEntity : WebApiBoundedBaseEntity
    {
        public string SenderId { get; set; }

        [JsonConverter(typeof(WebStringJsonConverter))]
        public string SenderFirstName { get; set; }

        [JsonConverter(typeof(WebStringJsonConverter))]
        public string SenderLastName { get; set; }

        [JsonConverter(typeof(WebStringJsonConverter))]
        public string LastChatMessageText { get; set; }

        public bool UnreadChatMessages { get; set; }

        [Ignore]
        public List<ChatMessageEntity> Messages { get; set; }
    }
}
