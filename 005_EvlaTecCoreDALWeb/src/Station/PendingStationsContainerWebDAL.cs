/*
 * Fetches the pending stops overview for one web API entity as a list of station containers, using
 * the base class collection reader with a fixed endpoint path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities;

namespace EvlaTec.Core.DAL.Web.Station
{
    public class PendingStationsContainerWebDAL : WebDALBase<StationsContainerEntity>
    {
        public async Task<OperationResult<IReadOnlyList<StationsContainerEntity>>> ReadAsync(int webApiEntityId)
        {
            return await ReadCollectionAsync("api/TrackAndTrace/GetPendingStopsOverview", webApiEntityId);
        }
    }
}
