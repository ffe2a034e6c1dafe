/*
 * Fetches the pending tours for the current web API's EvlaTecId and turns each tour into a short
 * PendingTourEntity summary, either from station containers or from grouped shipment overviews.
 * When online, each path reads from a web DAL and replaces the cached pending rows only after a
 * successful read; when offline, it reads those cached rows back whatever their age. Each tour
 * group is then handed to ShipmentBLL or StationBLL for caching and summarised by tour number, the
 * current time, and the first pickup and last delivery addresses. The summary count from the last
 * GetPendingTours call is kept for GetCount and reset by Dispose, and CopyPendingTour uses the
 * same display-mode split to copy a pending tour to the active tour type.
 */
#region Using Directives

using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.BLL.Station;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.DAL.Database.Station;
using EvlaTec.Core.DAL.Web.Shipment;
using EvlaTec.Core.DAL.Web.Station;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.Tour;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;

using Xamarin.Forms;

#endregion

namespace EvlaTec.Core.BLL.Shipment
{
    /// <summary>
    /// Builds pending-tour summaries over a pending-shipment database DAL and keeps the count of
    /// the last result set.
    /// </summary>
    public class PendingShipmentBLL : StandardContentBLL<PendingTourEntity>, IDisposable
    {
        #region Constants

        /// <summary>
        /// Logged as a warning for each tour group that arrives with no overviews or no stations.
        /// </summary>
        private const string EMPTY_COLLECTION_MESSAGE = "Empty tour collection. Please contact administrator";
        private const string TOUR_CACHING_FAILED = "Tours were not cached";

        #endregion

        #region Constructors

        public PendingShipmentBLL()
            : base(new PendingShipmentDatabaseDAL(), null)
        {
            // Resolved through the Xamarin DependencyService; its CurrentWebApi.EvlaTecId keys
            // every web read, cache read and cache delete in this class.
            WebApiBLL = DependencyService.Get<WebApiBLL>();

            StationBLL = new StationBLL();
            ShipmentBLL = new ShipmentBLL();

            PendingShipmentOverviewWebDAL = new PendingShipmentOverviewWebDAL();
            PendingStationsContainerWebDAL = new PendingStationsContainerWebDAL();

            ShipmentOverviewDatabaseDAL = new ShipmentOverviewDatabaseDAL();
            StationDatabaseDAL = new StationDatabaseDAL();

            // Both web DALs hand unauthorized responses to the shared WebApiBLL handler, so this
            // class does not check for them itself.
            PendingShipmentOverviewWebDAL.OnUnauthorized = WebApiBLL.HandleUnauthorizedResponse;
            PendingStationsContainerWebDAL.OnUnauthorized = WebApiBLL.HandleUnauthorizedResponse;

            _performanceLogs = new StringBuilder();
        }
        #endregion

        #region Private Properties

        private WebApiBLL WebApiBLL { get; }
        private ShipmentBLL ShipmentBLL { get; }
        private StationBLL StationBLL { get; }
        private PendingShipmentOverviewWebDAL PendingShipmentOverviewWebDAL { get; }
        private PendingStationsContainerWebDAL PendingStationsContainerWebDAL { get; }
        private ShipmentOverviewDatabaseDAL ShipmentOverviewDatabaseDAL { get; }
        private StationDatabaseDAL StationDatabaseDAL { get; }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Get pending tours or all cached pending tours.
        /// The returned value depends on the ConnectivityHandler.HasInternetAccess flag:
        /// - true -> does web request and caches value.
        /// - false -> returns cached value no matter if is up to date.
        /// </summary>
        /// <param name="displayMode">The display mode that specifies whether to return pending stations or shipments.</param>
        /// <returns></returns>
        public async Task<IReadOnlyList<PendingTourEntity>> GetPendingTours(StationDisplayMode displayMode)
        {
            IReadOnlyList<PendingTourEntity> results = null;

            try
            {
                // All takes the same path as Shipments, and any other mode leaves results null.
                switch (displayMode)
                {
                    default: break;
                    case StationDisplayMode.Stations: results = await GetPendingStations(); break;
                    case StationDisplayMode.Shipments: results = await GetPendingShipments(); break;
                    case StationDisplayMode.All: results = await GetPendingShipments(); break;
                }
            }
            catch (Exception ex)
            {
                // Any failure in either path is logged and turned into an empty list, so callers
                // get null only for an unmatched display mode.
                EventLogger.Error(ex, nameof(PendingShipmentBLL));

                results = new List<PendingTourEntity>();
            }

            // A null result counts as zero, so GetCount never reflects a failed or unmatched call
            // as stale data.
            _pendingCount = (results != null) ? results.Count : 0;

            return results;
        }

        /// <summary>
        /// Copies a pending tour to the active tour.
        /// </summary>
        /// <param name="tourNo"></param>
        /// <param name="displayMode"></param>
        public void CopyPendingTour(int tourNo, StationDisplayMode displayMode)
        {
            try
            {
                // An unmatched mode copies nothing, and any exception is logged and swallowed, so
                // callers cannot tell whether the copy happened.
                switch (displayMode)
                {
                    case StationDisplayMode.Stations: StationBLL.CopyStations(tourNo, TourType.Pending, TourType.Active); break;
                    case StationDisplayMode.Shipments: ShipmentBLL.CopyOverviews(tourNo, TourType.Pending, TourType.Active); break;
                    case StationDisplayMode.All: ShipmentBLL.CopyOverviews(tourNo, TourType.Pending, TourType.Active); break;
                }
            }
            catch (Exception ex)
            {
                EventLogger.Error(ex, nameof(PendingShipmentBLL));
            }
        }

        /// <summary>
        /// Returns the count from the most recent GetPendingTours call: 0 before the first call,
        /// after Dispose, or after a null result.
        /// </summary>
        public int GetCount()
        {
            return _pendingCount;
        }

        public void Dispose()
        {
            _pendingCount = 0;
        }
        #endregion

        #region Pending Shipment APIs Methods

        /// <summary>
        /// Gets the tours from the API and caches some main information about them.
        /// </summary>
        private async Task<IReadOnlyList<PendingTourEntity>> GetPendingShipments()
        {
            var pendingShipmentEntities = new List<PendingTourEntity>();

            var overviewsResult = new OperationResult<IReadOnlyList<IReadOnlyList<ShipmentOverviewEntity>>>(OperationResultSource.Local);

            if (ConnectivityHandler.HasInternetAccess == true)
            {
                // The web result replaces the local placeholder; if it reports failure, the cache
                // is left untouched and an empty list is returned.
                overviewsResult = await PendingShipmentOverviewWebDAL.ReadAsync(WebApiBLL.CurrentWebApi.EvlaTecId);

                if (overviewsResult.Success == true)
                {
                    // If the data was properly fetch, delete the previous cached.
                    DeletePendingShipments();

                    // The old pending rows are deleted first, so overviews from an earlier fetch
                    // that the API no longer returns do not stay cached.
                    CreatePendingShipments(overviewsResult.Result);
                }
            }
            else
            {
                // Offline reads are marked successful without any freshness check, so stale cached
                // tours are shown as current.
                overviewsResult.Result = ShipmentOverviewDatabaseDAL.ReadAll(WebApiBLL.CurrentWebApi.EvlaTecId, TourType.Pending);
                overviewsResult.Success = true;
            }

            if (overviewsResult.Success == true)
            {
                // Groups are cached one after another, and every group yields one summary,
                // including empty groups, which yield a default PendingTourEntity.
                foreach (IReadOnlyList<ShipmentOverviewEntity> shipments in overviewsResult.Result)
                {
                    pendingShipmentEntities.Add(await CachePendingShipments(shipments));
                }
            }

            return pendingShipmentEntities;
        }

        private void DeletePendingShipments()
        {
            ShipmentOverviewDatabaseDAL.DeleteAll(WebApiBLL.CurrentWebApi.EvlaTecId, TourType.Pending);
        }

        /// <summary>
        /// Gets pending stations from the API and caches some main information about them.
        /// </summary>
        /// <returns></returns>
        private async Task<IReadOnlyList<PendingTourEntity>> GetPendingStations()
        {
            var pendingStationEntities = new List<PendingTourEntity>();

            var stationsContainerResult = new OperationResult<IReadOnlyList<StationsContainerEntity>>(OperationResultSource.Local);

            if (ConnectivityHandler.HasInternetAccess == true)
            {
                stationsContainerResult = await PendingStationsContainerWebDAL.ReadAsync(WebApiBLL.CurrentWebApi.EvlaTecId);

                if (stationsContainerResult.Success == true)
                {
                    // If the data was properly fetch, delete the previous cached.
                    DeletePendingStations();

                    // Stations are written after the delete for the same reason as shipments;
                    // CreatePendingStations also replaces each container's Stations list with the
                    // created ones.
                    CreatePendingStations(stationsContainerResult.Result);
                }
            }
            else
            {
                stationsContainerResult.Result = StationDatabaseDAL.ReadAll(WebApiBLL.CurrentWebApi.EvlaTecId, TourType.Pending);
                stationsContainerResult.Success = true;
            }

            if (stationsContainerResult.Success == true)
            {
                // Unlike the shipment path, all containers are cached concurrently.
                var cachingTasks = new List<Task<PendingTourEntity>>();

                foreach (StationsContainerEntity item in stationsContainerResult.Result)
                {
                    cachingTasks.Add(CachePendingStations(item));
                }

                await Task.WhenAll(cachingTasks);

                // The tasks are already complete, so awaiting them in list order just collects the
                // results in the same order as the containers.
                foreach (Task<PendingTourEntity> cachingTask in cachingTasks)
                {
                    pendingStationEntities.Add(await cachingTask);
                }
            }

            return pendingStationEntities;
        }

        private void DeletePendingStations()
        {
            StationDatabaseDAL.DeleteAll(WebApiBLL.CurrentWebApi.EvlaTecId, TourType.Pending);
        }

        #endregion

        #region Cache Pending shipments

        /// <summary>
        /// Creates PendingTourEntity from pending shipments overview.
        /// </summary>
        /// <param name="overviews"></param>
        /// <returns></returns>
        private async Task<PendingTourEntity> CachePendingShipments(IReadOnlyList<ShipmentOverviewEntity> overviews)
        {
            var pendingEntity = new PendingTourEntity();

            int tourNo = 0;

            if (overviews.Count > 0)
            {
                // The first overview's TourNo names the whole group; the overviews in a group are
                // not checked for a shared tour number.
                tourNo = overviews.FirstOrDefault().TourNo;

                await ShipmentBLL.StartCachingAsync(overviews);

                var firstOverview = overviews.FirstOrDefault();
                var lastOverview = overviews.LastOrDefault();

                // The date is the moment of caching, not a date taken from the overviews.
                pendingEntity = CreatePendingEntity(tourNo, DateTime.Now, firstOverview, lastOverview);
            }
            else
            {
                EventLogger.Warning(EMPTY_COLLECTION_MESSAGE, nameof(PendingShipmentBLL));
            }

            return pendingEntity;
        }

        /// <summary>
        /// Creates PendingTourEntity from pending stations.
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        private async Task<PendingTourEntity> CachePendingStations(StationsContainerEntity container)
        {
            var pendingEntity = new PendingTourEntity();

            // Nullable because a station's TourNo may be null; if the first station has none, the
            // container is neither cached nor logged and a default entity is returned.
            int? tourNo = 0;

            if (container.Stations != null && container.Stations.Count > 0)
            {
                tourNo = container.Stations.FirstOrDefault().TourNo;

                if (tourNo.HasValue == true)
                {
                    await StationBLL.StartCachingAsync(container.Stations);

                    // The pickup comes from the first station that has any shipments, but the
                    // delivery comes only from the last station, so a last station with no
                    // shipments gives an empty delivery address.
                    var firstShipment = container.Stations.Where(p => p.Shipments.Count > 0).FirstOrDefault()?.Shipments.FirstOrDefault();
                    var lastShipment = container.Stations.LastOrDefault()?.Shipments.LastOrDefault();

                    pendingEntity = CreatePendingEntity(tourNo.Value, DateTime.Now, firstShipment, lastShipment);
                }
            }
            else
            {
                EventLogger.Warning(EMPTY_COLLECTION_MESSAGE, nameof(PendingShipmentBLL));
            }

            return pendingEntity;
        }

        /// <summary>
        /// Generic implementation of Pending entity based on tour shipments.
        /// </summary>
        /// <param name="tourNo"></param>
        /// <param name="date"></param>
        /// <param name="firstShipment"></param>
        /// <param name="lastShipment"></param>
        /// <returns></returns>
        private PendingTourEntity CreatePendingEntity(int tourNo, DateTime date, ShipmentOverviewEntity firstShipment, ShipmentOverviewEntity lastShipment)
        {
            // For example, LoadingCountryCode "DE" and LoadingCity "Bonn" give "DE-Bonn"; a null
            // overview gives an empty string instead.
            string pickupAddress = firstShipment != null ? firstShipment.LoadingCountryCode + "-" + firstShipment.LoadingCity : string.Empty;
            string deliveryAddress = lastShipment != null ? lastShipment.UnloadingCountryCode + "-" + lastShipment.UnloadingCity : string.Empty;

            var result = new PendingTourEntity()
            {
                TourNo = tourNo,
                Date = date,
                PickupAddress = pickupAddress,
                DeliveryAddress = deliveryAddress,
            };

            return result;
        }
        #endregion Cache Pending shipments

        #region Private Auxiliary Methods


        /// <summary>
        /// Accepts overview and station lists alike through IReadOnlyList covariance, and marks
        /// every item as Pending before it is written to the cache.
        /// </summary>
        private void UpdateTourType(IReadOnlyList<TourEntity> tours)
        {
            foreach (TourEntity tour in tours)
            {
                tour.TourType = TourType.Pending;
            }
        }

        private void CreatePendingShipments(IReadOnlyList<IReadOnlyList<ShipmentOverviewEntity>> groupedOverviews)
        {
            int tourNo = 0;

            foreach (IReadOnlyList<ShipmentOverviewEntity> overviews in groupedOverviews)
            {
                UpdateTourType(overviews);

                // An empty group keeps the previous group's tour number: for groups [tour 7
                // overviews], [], the empty group is created under 7, and an empty first group is
                // created under 0.
                tourNo = overviews.Count > 0 ? overviews.FirstOrDefault().TourNo : tourNo;

                ShipmentOverviewDatabaseDAL.Create(overviews, tourNo, WebApiBLL.CurrentWebApi.EvlaTecId);
            }
        }

        private void CreatePendingStations(IReadOnlyList<StationsContainerEntity> containers)
        {
            foreach (StationsContainerEntity item in containers)
            {
                UpdateTourType(item.Stations);

                // The container's Stations list is replaced by the list CreateStations returns, so
                // later caching uses the created stations rather than the web objects.
                item.Stations = StationBLL.CreateStations(item, TourType.Pending);
            }
        }

        #endregion Private Auxiliary Methods

        #region Data Members

        private StringBuilder _performanceLogs;
        /// <summary>
        /// Set only by GetPendingTours and cleared by Dispose.
        /// </summary>
        private int _pendingCount;

        #endregion
    }
}
