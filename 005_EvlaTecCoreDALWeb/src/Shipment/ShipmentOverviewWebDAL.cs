/*
 * Reads shipment status overviews from one web API endpoint, filtered either by tour or by a
 * geographic position. Both public overloads only build the query string and hand it, with the web
 * API entity id, to a private overload that calls the base class collection reader.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Web.Shipment
{
    public class ShipmentOverviewWebDAL : WebDALBase<ShipmentOverviewEntity>
    {
        public async Task<OperationResult<IReadOnlyList<ShipmentOverviewEntity>>> ReadAsync(int tourNo, int tourId, int webApiEntityId)
        {
            // Example: tourNo 12 and tourId 3 give the query TourNo=12&TourId=3 on the status
            // overview path.
            return await ReadAsync($"api/TrackAndTrace/GetStatusOverview?TourNo={tourNo}&TourId={tourId}", webApiEntityId);
        }

        public async Task<OperationResult<IReadOnlyList<ShipmentOverviewEntity>>> ReadAsync(LocationCoordinatesEntity locationCoordinates, int webApiEntityId)
        {
            // The coordinates are formatted with the invariant culture, so the query always has a
            // dot as decimal separator.
            return await ReadAsync(FormattableString.Invariant($"api/TrackAndTrace/GetStatusOverview?Latitude={locationCoordinates.Latitude}&Longitude={locationCoordinates.Longitude}"), webApiEntityId);
        }

        private async Task<OperationResult<IReadOnlyList<ShipmentOverviewEntity>>> ReadAsync(string apiRequest, int webApiEntityId)
        {
            return await ReadCollectionAsync(apiRequest, webApiEntityId);
        }
    }
}
