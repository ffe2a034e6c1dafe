/*
 * Wraps the chat endpoints of a web API. Messages are read through a GET request and the returned
 * JSON list is deserialized. New messages and read markers go through the base class's
 * InsertEntityAsync, with a per-call lambda that builds the request body. Each call's status is
 * copied onto the caller's OperationResult type before any payload is converted.
 */
using EvlaTec.Core.Common.Constants;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.AccessProviderViewModels;
using EvlaTec.Core.Models.Entities.Chat;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvlaTec.Core.DAL.Web.Chat
{
    public class ChatMessageWebDAL : InsertableWebDAL<ChatMessageEntity>
    {
        /// <summary>
        /// Both values are put into the query as they are, so onlyUnread appears as True or False.
        /// Deserialization runs only when the copied status reports success.
        /// </summary>
        public async Task<OperationResult<IReadOnlyList<ChatMessageEntity>>> ReadAsync(int webApiEntityId, string senderId, bool onlyUnread)
        {
            OperationResult<IReadOnlyList<ChatMessageEntity>> operationResult = new OperationResult<IReadOnlyList<ChatMessageEntity>>();
            WebApiAccessProvider accessProvider = new WebApiAccessProvider(webApiEntityId);
            OperationResult<string> getResult = await accessProvider.ExecuteGetRequestAsync($"api/Chat/GetChatMessages?OnlyUnread={onlyUnread}&SenderId={senderId}");
            getResult.TransferOperationResultTo(operationResult);
            if (operationResult.Success) {
                operationResult.Result = JsonConvert.DeserializeObject<List<ChatMessageEntity>>(getResult.Result);
            }
            return operationResult;
        }

        public async Task<OperationResult<string>> MarkMessagesAsReadAsync(IEnumerable<ChatMessageEntity> entities)
        {
            // The ids are collected first so that empty input returns without any request. The
            // entities sequence is enumerated again by First below.
            int[] ids = entities.Select(d => d.WebSpedChatMessageId).ToArray();
            if (ids.Length > 0) {
                ChatMessageEntity firstEntity = entities.First();
                // Only the first entity is passed to InsertEntityAsync, but the body lambda
                // ignores its argument and sends every collected id.
                return await base.InsertEntityAsync(firstEntity, "api/Chat/SendMarkRead", s => JsonConvert.SerializeObject(new { ChatMessageIds = ids }));
            } else {
                // With no ids nothing is sent, and an empty-string result tagged with the
                // SQLite_Database source is returned.
                return OperationResult<string>.Create(OperationResultSource.SQLite_Database, string.Empty);
            }
        }

        public async Task<OperationResult<string>> MarkMessageAsReadenAsync(ChatMessageEntity entity)
        {
            // This uses the same endpoint as MarkMessagesAsReadAsync, with a one-element id array
            // and no empty check.
            return await base.InsertEntityAsync(entity, "api/Chat/SendMarkRead", s => JsonConvert.SerializeObject(new { ChatMessageIds = new int[] { entity.WebSpedChatMessageId } }));
        }

        public async Task<OperationResult<int>> SendMessageAsync(ChatMessageEntity entity)
        {
            OperationResult<int> operationResult = new OperationResult<int>();
            OperationResult<string> result = await InsertAsync(entity);
            result.TransferOperationResultTo(operationResult);
            if (result.Success) {
                // The response text is taken as the new message id, so "42" gives 42. int.Parse
                // throws if the text is not a whole number.
                operationResult.Result = int.Parse(result.Result);
            }
            return operationResult;
        }

        public override async Task<OperationResult<string>> InsertAsync(ChatMessageEntity entity)
        {
            // The body takes MessageText from the serializer argument s but SenderId from the
            // captured entity.
            return await base.InsertEntityAsync(entity, "api/Chat/SendMessage", s => JsonConvert.SerializeObject(new { MessageText = s.MessageText, SenderId = entity.SenderId }));
        }
    }
}
