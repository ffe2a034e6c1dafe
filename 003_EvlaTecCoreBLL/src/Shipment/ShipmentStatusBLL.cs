/*
 * Records shipment status changes, stamping each with the latest known device position and pushing
 * it to the web API. A status accepted by the server is not stored locally, and document states
 * are created for it. A status the server does not accept, or one made while offline, is saved to
 * the database for the inherited sync loop. Unlike the base Insert, both InsertAsync overloads can
 * be awaited until the status has been handled.
 */
using System;
using System.Threading.Tasks;
using AppSpedCore.Interfaces.Entities;
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.DAL.Database.Interfaces;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.DAL.Web.Interfaces;
using EvlaTec.Core.DAL.Web.Shipment;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using Xamarin.Forms;
using EvlaTec.Core.BLL.Core.Extensions;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core;
using EvlaTec.Core.Common;
using EvlaTec.Core.BLL.Shipment;

namespace EvlaTec.Core.BLL.Shipment
{
    public class ShipmentStatusBLL : SynchronizableContentBLL<ShipmentStatusEntity>
    {
        private ShipmentOverviewDatabaseDAL m_ShipmentOverviewDatabaseDAL;
        private ShipmentDocumentStateBLL _shipmentDocumentStateBLL;
        private LocationCoordinatesBLL _locationCoordinatesBLL;


        public ShipmentStatusBLL() : base(new ShipmentStatusDatabaseDAL(), new ShipmentStatusWebDAL())
        {
            m_ShipmentOverviewDatabaseDAL = new ShipmentOverviewDatabaseDAL();
            _shipmentDocumentStateBLL = new ShipmentDocumentStateBLL();
            _locationCoordinatesBLL = new LocationCoordinatesBLL();
        }

        /// <summary>
        /// A missing OrderNo throws before anything is written. The exception is not caught, so it
        /// reaches the caller through the awaited task.
        /// </summary>
        public async Task InsertAsync(ShipmentOverviewEntity overviewEntity, ShipmentStatusEntity shipmentStatus)
        {
            await Task.Run(async () =>
            {
                if (!overviewEntity.OrderNo.HasValue)
                {
                    throw new NullReferenceException("OrderNo must have a value.");
                }

                // The overview is saved before the status is inserted, so the overview update
                // stays even if the status push then fails.
                m_ShipmentOverviewDatabaseDAL.Update(overviewEntity);

                await InsertAsync(shipmentStatus);
            });
        }

        /// <summary>
        /// Offers status insertion without updating the overview.
        /// </summary>
        /// <param name="shipmentStatus">Entity items to be inserted.</param>
        public async Task InsertAsync(ShipmentStatusEntity shipmentStatus)
        {

            await Task.Run(async () =>
            {
                UpdateStatusWithCoordinates(shipmentStatus);

                shipmentStatus.BindToWebApi();

                if (ConnectivityHandler.HasInternetAccess)
                {
                    // This uses the base upload with the delete flag off, because the status has
                    // not been stored locally yet.
                    bool isSynced = await SynchronizeSingleEntityAsync(shipmentStatus, false);

                    if (!isSynced)
                    {
                        DatabaseDal.Create(shipmentStatus);
                    }
                    else
                    {
                        // Document states are created only after the server accepts the status; a
                        // status saved locally gets none here.
                        _shipmentDocumentStateBLL.CreateMultiple(shipmentStatus);
                    }
                }
                else
                {
                    DatabaseDal.Create(shipmentStatus);
                }
            });
        }

        /// <summary>
        /// If no coordinates are known, the status keeps whatever position values it already had.
        /// </summary>
        public void UpdateStatusWithCoordinates(ShipmentStatusEntity entity)
        {
            var coordinates = _locationCoordinatesBLL.GetLatestCoordinates();

            if (coordinates != null)
            {
                entity.GeoPosDate = coordinates.Date;
                entity.Latitude = coordinates.Latitude;
                entity.Longitude = coordinates.Longitude;
            }
        }
    }
}
