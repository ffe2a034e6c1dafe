/*
 * Saves the truck, trailer and swap-body assignment of a tour by passing a JSON serializer to the
 * inherited InsertEntityAsync for the truck-and-trailer endpoint.
 */
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Web.Shipment
{
    public class ShipmentTruckAndTrailerWebDAL : InsertableWebDAL<ShipmentTruckAndTrailerEntity>
    {
        public override Task<OperationResult<string>> InsertAsync(ShipmentTruckAndTrailerEntity entity)
        {
            return InsertEntityAsync(entity, "api/TrackAndTrace/SaveTruckAndTrailer", s => Serialize(s));
        }

        private string Serialize(ShipmentTruckAndTrailerEntity entity)
        {
            // Only the two license plates, both swap body ids and the tour id are sent, and other
            // entity fields are left out.
            return JsonConvert.SerializeObject(new
            {
                LorryLicensePlate = entity.LorryLicensePlate,
                SwapBodyId1 = entity.SwapBodyId1,
                SwapBodyId2 = entity.SwapBodyId2,
                TrailerLicensePlate = entity.TrailerLicensePlate,
                TourId = entity.TourId
            });
        }
    }
}
