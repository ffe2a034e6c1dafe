/*
 * Reads the shipment history for one web API entity by passing the fixed history endpoint path and
 * the entity id to the base class reader.
 */
using System.Threading.Tasks;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Web.Shipment
{
    public class ShipmentHistoryWebDAL : WebDALBase<ShipmentHistoryEntity>
    {
        public async Task<OperationResult<ShipmentHistoryEntity>> ReadAsync(int webApiEntityId)
        {
            return await ReadAsync("api/TrackAndTrace/GetShipmentHistory", webApiEntityId);
        }
    }
}
