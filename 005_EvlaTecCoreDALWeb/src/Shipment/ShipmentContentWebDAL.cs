/*
 * Loads the full content of one shipment from the web API for a given overview row. It then turns
 * the external order fields into name/value rows and, when asked, attaches the shipment's
 * workflow. The detail read and the workflow read share one access provider built from the
 * overview's web API entity id, so both calls go to the same configured endpoint.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.DAL.Web.Interfaces;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using HtmlAgilityPack;
using Newtonsoft.Json;

namespace EvlaTec.Core.DAL.Web.Shipment
{
    public class ShipmentContentWebDAL : WebDALBase<ShipmentContentEntity>
    {
        /// <summary>
        /// The overview's OrderInternalNo must hold a value, because it is read with .Value for
        /// both the detail and the workflow requests. Post-processing runs only when the detail
        /// read succeeded, but the Result of the read is returned either way.
        /// </summary>
        public async Task<ShipmentContentEntity> ReadAsync(ShipmentOverviewEntity overviewEntity, bool isWorkflowNeeded = true)
        {
            WebApiAccessProvider webApiAccessProvider = new WebApiAccessProvider(overviewEntity.AppSpedWebApiEntityId);

            OperationResult<ShipmentContentEntity> webResult = await ReadAsync(string.Format("api/TrackAndTrace/GetShipmentDetail?ShipmentId={0}", overviewEntity.OrderInternalNo.Value), webApiAccessProvider);
            if (webResult.Success)
            {
                webResult.Result.ExternalTableData = ConvertExtOrderFields(webResult.Result);

                if (isWorkflowNeeded)
                {
                    webResult.Result.AppSpedWorkflowEntity = await GetShipmentWorkflowAsync(webApiAccessProvider, overviewEntity.OrderInternalNo.Value);
                }
            }

            return webResult.Result;
        }

        /// <summary>
        /// Returns null when the request fails; otherwise the JSON body is deserialized into the
        /// workflow entity.
        /// </summary>
        private async Task<ShipmentWorkflowEntity> GetShipmentWorkflowAsync(WebApiAccessProvider webApiAccessProvider, int orderInternalNo)
        {
            ShipmentWorkflowEntity workflowEntity = null;
            OperationResult<string> webApiResult = await webApiAccessProvider.ExecuteGetRequestAsync(string.Format("api/TrackAndTrace/GetShipmentWorkflowById?ShipmentId={0}", orderInternalNo));
            if (webApiResult.Success)
            {
                workflowEntity = JsonConvert.DeserializeObject<ShipmentWorkflowEntity>(webApiResult.Result);
            }

            return workflowEntity;
        }

        /// <summary>
        /// Returns an empty list when ExtOrderFields is null, so ExternalTableData is never left
        /// null after a successful read. Each key becomes one row holding that key and its value.
        /// </summary>
        private List<ExternalTableDataEntity> ConvertExtOrderFields(ShipmentContentEntity entity)
        {
            List<ExternalTableDataEntity> externalTableDataEntities = new List<ExternalTableDataEntity>();
            if (entity.ExtOrderFields != null)
            {
                foreach (var extOrderFieldKey in entity.ExtOrderFields.Keys)
                {
                    externalTableDataEntities.Add(new ExternalTableDataEntity { Name = extOrderFieldKey, Value = entity.ExtOrderFields[extOrderFieldKey] });
                }
            }

            return externalTableDataEntities;
        }
    }
}
