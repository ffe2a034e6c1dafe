/*
 * Reads the stop overview of a single tour for one web API entity, putting TourNo into the query
 * string and returning one station container.
 */
using System.Threading.Tasks;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Web.Station
{
    public class StationsContainerWebDAL : WebDALBase<StationsContainerEntity>
    {
        public async Task<OperationResult<StationsContainerEntity>> ReadAsync(int webApiEntityId, int TourNo)
        {
            return await ReadAsync($"api/TrackAndTrace/GetStopOverview?TourNo={TourNo}", webApiEntityId);
        }
    }
}
