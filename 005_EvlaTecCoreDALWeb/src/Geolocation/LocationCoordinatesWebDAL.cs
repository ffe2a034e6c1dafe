/*
 * Posts a location reading to the input-message endpoint through the inherited InsertEntityAsync
 * helper, which takes a lambda that builds the JSON request body.
 */
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Geolocation;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Web.Geolocation
{
    public class LocationCoordinatesWebDAL : InsertableWebDAL<LocationCoordinatesEntity>
    {
        public override async Task<OperationResult<string>> InsertAsync(LocationCoordinatesEntity entity)
        {
            // Only these five properties are serialized, so no other field on the entity reaches
            // the server.
            return await InsertEntityAsync(entity, "api/InputMessage/SaveInputMessage", s => JsonConvert.SerializeObject(new
            {
                Date = s.Date,
                Latitude = s.Latitude,
                Longitude = s.Longitude,
                TourNo = s.TourNo,
                ActivityType = s.ActivityType
            }));
        }
    }
}
