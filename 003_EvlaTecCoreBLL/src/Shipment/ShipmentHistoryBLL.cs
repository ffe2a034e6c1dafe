/*
 * Serves the shipment history. When the web service is reachable, it fetches the history for the
 * current web API, marks every shipment as History tour type, and replaces the stored history for
 * that web API. Otherwise it returns the first stored history. Content for single history
 * shipments is read from the database under the History type. The CachableBLL overrides fetch that
 * content from the web, replacing any stored History content for the same order. Errors are logged
 * and turned into failed results, except in UpdateShipmentContent.
 */
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.BLL.Core.Extensions;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common.Extensions;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.DAL.Web.Shipment;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EvlaTec.Core.BLL.Shipment
{
    public class ShipmentHistoryBLL : CachableBLL<ShipmentOverviewEntity, ShipmentContentEntity>
    {
        public ShipmentHistoryBLL() : base()
        {
            WebApiBLL = Xamarin.Forms.DependencyService.Get<WebApiBLL>();
            ShipmentHistoryWebDAL = new ShipmentHistoryWebDAL();
            ShipmentHistoryDatabaseDAL = new ShipmentHistoryDatabaseDAL();
            ShipmentContentDatabaseDAL = new ShipmentContentDatabaseDAL();
            ShipmentContentWebDAL = new ShipmentContentWebDAL();
            ShipmentOverviewDatabaseDAL = new ShipmentOverviewDatabaseDAL();
            ShipmentWorkflowDatabaseDAL = new ShipmentWorkflowDatabaseDAL();
            EventLogger = Xamarin.Forms.DependencyService.Get<IEventLogger>();

            ShipmentHistoryWebDAL.OnUnauthorized = WebApiBLL.HandleUnauthorizedResponse;
            ShipmentContentWebDAL.OnUnauthorized = WebApiBLL.HandleUnauthorizedResponse;
        }

        private WebApiBLL WebApiBLL { get; }
        private ShipmentHistoryWebDAL ShipmentHistoryWebDAL { get; }
        private ShipmentHistoryDatabaseDAL ShipmentHistoryDatabaseDAL { get; }
        private ShipmentContentDatabaseDAL ShipmentContentDatabaseDAL { get; }
        private ShipmentContentWebDAL ShipmentContentWebDAL { get; }
        private ShipmentOverviewDatabaseDAL ShipmentOverviewDatabaseDAL { get; }
        private ShipmentWorkflowDatabaseDAL ShipmentWorkflowDatabaseDAL { get; }
        private IEventLogger EventLogger { get; }

        /// <summary>
        /// The web result is returned as it came, even when it failed; in that case the database is
        /// not touched.
        /// </summary>
        public async Task<OperationResult<ShipmentHistoryEntity>> GetShipmentHistory()
        {
            OperationResult<ShipmentHistoryEntity> result = null;

            try
            {
                if (IsWebServiceReachable)
                {
                    result = await ShipmentHistoryWebDAL.ReadAsync(WebApiBLL.CurrentWebApi.EvlaTecId);

                    if (result.Success && result.Result?.Shipments != null)
                    {
                        result.Result.BindToWebApi();
                        // Select runs only because ToList forces it. It sets TourType on each
                        // shipment in place, and the list it builds is discarded.
                        result.Result.Shipments.Select(shipment => { shipment.TourType = TourType.History; return shipment; }).ToList();

                        // The stored history is deleted before the new one is created, so it is
                        // replaced rather than merged. This happens only when the result has
                        // shipments.
                        ShipmentHistoryDatabaseDAL.DeleteAllByWebApi(WebApiBLL.CurrentWebApi.EvlaTecId, true);
                        ShipmentHistoryDatabaseDAL.Create(result.Result);
                    }
                }
                else
                {
                    var history = ShipmentHistoryDatabaseDAL.ReadAllByWebApi(WebApiBLL.CurrentWebApi.EvlaTecId, true);
                    if (history != null)
                    {
                        // An empty stored list makes FirstOrDefault hand a null history to Create.
                        result = OperationResult<ShipmentHistoryEntity>.Create(OperationResultSource.Database, history.FirstOrDefault());
                    }
                    else
                    {
                        result = new OperationResult<ShipmentHistoryEntity>();
                        result.Success = false;
                    }
                }
            }
            catch (Exception ex)
            {
                result = new OperationResult<ShipmentHistoryEntity>();
                result.Result = null;
                result.Success = false;
                EventLogger.Error(ex, nameof(ShipmentHistoryBLL));
            }

            return result;
        }

        /// <summary>
        /// historyId plays no part in the lookup. Unlike ShipmentBLL, Success is true even when no
        /// content is found, so callers must check Result for null.
        /// </summary>
        public OperationResult<ShipmentContentEntity> GetShipmentContent(int overviewId, int historyId)
        {
            ShipmentContentEntity content = null;
            OperationResult<ShipmentContentEntity> result = new OperationResult<ShipmentContentEntity>();
            try
            {
                var orderId = ShipmentOverviewDatabaseDAL.ReadOrderIdByOverviewId(overviewId);
                if (orderId != 0)
                {
                    content = ShipmentContentDatabaseDAL.ReadByOrderId(orderId, TourType.History);
                }

                result.Result = content;
                result.Success = true;
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(ShipmentHistoryBLL));
                result.Result = null;
                result.Success = false;
            }

            return result;
        }

        /// <summary>
        /// Has no try/catch, so exceptions reach the caller. The workflow entity is created before
        /// the content update.
        /// </summary>
        public void UpdateShipmentContent(ShipmentContentEntity entity)
        {
            ShipmentWorkflowDatabaseDAL.Create(entity.AppSpedWorkflowEntity);
            ShipmentContentDatabaseDAL.Update(entity);
        }

        #region CachableBLL implementation

        protected override bool CheckIfDatabaseHasContent(ShipmentOverviewEntity overview)
        {
            return ShipmentContentDatabaseDAL.CheckIfExistsByOrderId(overview.OrderInternalNo, overview.TourType);
        }

        /// <summary>
        /// The overview's history id is captured and stamped on the new content so the content
        /// stays linked to its history.
        /// </summary>
        protected override async Task<bool> GetContentByOverviewFromApiAsync(ShipmentOverviewEntity overview)
        {
            if (overview.OrderInternalNo == null)
            {
                return false;
            }

            var shipmentContent = new ShipmentContentEntity();
            var isSuccessful = false;
            var historyId = overview.AppSpedShipmentHistoryId;

            shipmentContent = await ShipmentContentWebDAL.ReadAsync(overview, false);

            using (new PerformanceMonitor($"Inserts shipment content for OrderId: {overview.OrderInternalNo}", nameof(GetContentByOverviewFromApiAsync)))
            {
                // The order's existing history content is deleted even when the web returns
                // nothing, so a failed fetch leaves no stale content behind; the other shipments of
                // this history keep theirs.
                var oldContent = ShipmentContentDatabaseDAL.ReadByOrderId(overview.OrderInternalNo, TourType.History);
                if (oldContent != null)
                    ShipmentContentDatabaseDAL.Delete(oldContent);

                if (shipmentContent != null)
                {
                    // The type is forced to History whatever overview.TourType holds, matching the
                    // History lookup just above.
                    shipmentContent.TourType = TourType.History;
                    shipmentContent.AppSpedShipmentHistoryId = historyId;
                    ShipmentContentDatabaseDAL.Create(shipmentContent);
                    isSuccessful = true;
                }
            }

            return isSuccessful;
        }

        #endregion CachableBLL implementation
    }
}
