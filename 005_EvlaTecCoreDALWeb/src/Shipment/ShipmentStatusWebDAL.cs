/*
 * Saves a shipment status to the web API, either as a documents-only upload or as one or more
 * status records followed by optional documents. InsertAsync chooses the path and chains the
 * calls, stopping at the first failed result. Each call goes through the inherited
 * InsertEntityAsync with its own endpoint and JSON projection.
 */
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Web.Shipment
{
    public class ShipmentStatusWebDAL : InsertableWebDAL<ShipmentStatusEntity>
    {
        public override async Task<OperationResult<string>> InsertAsync(ShipmentStatusEntity entity)
        {
            OperationResult<string> result = null;

            // An OrderStatusId of -1 skips status saving entirely and only uploads the photos and
            // signature.
            if (entity.OrderStatusId == -1)
            {
                result = await InsertStatusDocumentsAsync(entity);
            }
            else
            {
                result = await InsertStatusAsync(entity, entity.OrderStatusId);

                if (result.Success)
                {
                    // Extra status ids reuse every other field of the entity, and a null list
                    // counts as empty. For ids [3, 7], the primary status is posted, then 3, then
                    // 7.
                    foreach (var item in (entity.AdditionalOrderStatusIds ?? Enumerable.Empty<int>()))
                    {
                        result = await InsertStatusAsync(entity, item);

                        if (!result.Success)
                        {
                            break;
                        }
                    }

                    if (result.Success)
                    {
                        // Documents are sent only when every status post succeeded and there is at
                        // least one photo or a signature. The upload's result then becomes the
                        // returned result.
                        if (entity.PhotoDocuments?.Count > 0 || entity.SignatureStatusDocumentEntity != null)
                        {
                            result = await InsertStatusDocumentsAsync(entity);
                        }
                    }
                }
            }

            return result;
        }

        private async Task<OperationResult<string>> InsertStatusDocumentsAsync(ShipmentStatusEntity entity)
        {
            // The null-conditional accesses let a missing signature serialize as an object with
            // null members instead of throwing.
            Func<ShipmentStatusDocumentEntity, object> propSelector = doc => new { doc?.ImageData, doc?.FileName, doc?.FileExtension, doc?.DMSDocTypeId };
            var photos = entity.PhotoDocuments?.Select(propSelector).ToList();
            return await InsertEntityAsync(entity, "api/DMS/UploadStatusDocuments", s => JsonConvert.SerializeObject(new { s.OrderNo, OrderId = s.OrderInternalNo, PhotoDocuments = photos, SignatureDocument = propSelector(entity.SignatureStatusDocumentEntity) }));
        }

        private async Task<OperationResult<string>> InsertStatusAsync(ShipmentStatusEntity entity, int orderStatusId)
        {
            // The status id comes from the parameter rather than the entity, so one entity can
            // post several statuses.
            return await InsertEntityAsync(entity, "api/TrackAndTrace/SaveOrderStatus",
                s => JsonConvert.SerializeObject(new
                {
                    OrderId = s.OrderInternalNo,
                    OrderStatusId = orderStatusId,
                    s.Text,
                    s.StatusDate,
                    s.StatusTime,
                    s.Receipt,
                    s.TourNo,
                    s.Latitude,
                    s.Longitude,
                    s.GeoPosDate,
                    s.StationId,
                    ExtOrderFields = s.ExternalOrderFields
                }));
        }
    }
}
