/*
 * Reads the chat overview as a list of partners for one web API entity id, leaving the request and
 * the deserialization to the base class's ReadCollectionAsync.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.AccessProviderViewModels;
using EvlaTec.Core.Models.Entities.Chat;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvlaTec.Core.DAL.Web.Chat
{
    public class ChatPartnerWebDAL : WebDALBase<ChatPartnerEntity>
    {
        public async Task<OperationResult<IReadOnlyList<ChatPartnerEntity>>> ReadAsync(int webApiEntityId)
        {
            return await base.ReadCollectionAsync("api/Chat/GetChatOverview", webApiEntityId);
        }
    }
}
