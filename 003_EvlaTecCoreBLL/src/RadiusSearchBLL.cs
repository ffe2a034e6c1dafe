/*
 * Collects nearby shipments from every web API stored locally. It asks each one in turn for
 * shipments around a given location and merges the answers into one list.
 */
using EvlaTec.Core.BLL.Core.Extensions;
using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Database.WebApi;
using EvlaTec.Core.DAL.Web.Shipment;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.Shipment;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvlaTec.Core.BLL
{
    public class RadiusSearchBLL
    {
        private WebApiDatabaseDAL m_WebApiDatabaseDal;

        private ShipmentOverviewWebDAL m_ShipmentOverviewWebDAL;

        public RadiusSearchBLL()
        {
            m_WebApiDatabaseDal = new WebApiDatabaseDAL();
            m_ShipmentOverviewWebDAL = new ShipmentOverviewWebDAL();
        }

        public async Task<IReadOnlyList<ShipmentOverviewEntity>> GetNearbiesShipmentsFromAPIsAsync(LocationCoordinatesEntity location)
        {
            var ids = m_WebApiDatabaseDal.ReadAllWebApiIds();
            List<ShipmentOverviewEntity> shipments = new List<ShipmentOverviewEntity>();

            // Requests run one after another, so total time grows with the number of stored web
            // APIs. An API whose request fails is skipped without a log or error, and having no
            // stored APIs gives an empty list.
            foreach (var api in ids)
            {
                OperationResult<IReadOnlyList<ShipmentOverviewEntity>> shipmentResult = await m_ShipmentOverviewWebDAL.ReadAsync(location, api);
                if (shipmentResult.Success)
                {
                    shipmentResult.Result.BindToWebApi(api);
                    shipments.AddRange(shipmentResult.Result);
                }
            }

            return shipments;
        }
    }
}
