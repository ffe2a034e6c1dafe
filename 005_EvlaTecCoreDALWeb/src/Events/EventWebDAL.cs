/*
 * Posts an events group to the diagnostic endpoint through InsertEntityAsync.
 */
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Events;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace EvlaTec.Core.DAL.Web.Events
{
    public class EventWebDAL : InsertableWebDAL<EventsGroupEntity>
    {
        #region Methods

        public override Task<OperationResult<string>> InsertAsync(EventsGroupEntity entity)
        {
            // The custom serializer sends only the Events collection, not the whole entity.
            return InsertEntityAsync(entity, ApiRequestTemplates.SaveEventsGroupRequest, s => JsonConvert.SerializeObject(s.Events));
        }

        #endregion
    }
}
