/*
 * Fetches the pending shipment status overview for one configured web API entity by passing a
 * fixed endpoint path and the entity id to the base class collection reader.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Web.Shipment
{
    public class PendingShipmentOverviewWebDAL : WebDALBase<IReadOnlyList<ShipmentOverviewEntity>>
    {
        public async Task<OperationResult<IReadOnlyList<IReadOnlyList<ShipmentOverviewEntity>>>> ReadAsync(int webApiEntityId)
        {
            return await ReadCollectionAsync("api/TrackAndTrace/GetPendingStatusOverview", webApiEntityId);
        }
    }
}
