/*
 * Loads the stations of a tour and the shipments at each, either from the web service or, when it
 * cannot be reached, from the local database under the Fix tour type. A web read first removes the
 * stations stored for the previously cached tour, then validates the received container. Each
 * station is filled with the tour data and copies of its matching shipments, and the stations are
 * stored sorted by station number. Stations can also be stored for another tour type, copied
 * between tour types, and deleted together with their shipment overviews and contents. The two
 * overrides report whether every shipment of a station has its content stored, fetching missing
 * content through ShipmentBLL.
 */
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.DAL.Database.Station;
using EvlaTec.Core.DAL.Web.Station;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.Station;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Station
{
    public class StationBLL : EvlaTec.Core.BLL.Core.CachableBLL<StationEntity, EvlaTec.Core.Models.Entities.Shipment.ShipmentWorkflowEntity>
	{
		#region Constructor
		/// <summary>
		/// WebApiBLL must be resolved before the last line, which routes a 401 from the station web
		/// request to WebApiBLL.HandleUnauthorizedResponse.
		/// </summary>
		public StationBLL()
		{
			//NOTE Inject constructor-dependencies, e.g. BLL, DAL Instances here.-
			StationsContainerWebDAL = new StationsContainerWebDAL();
			ShipmentDocumentStateBLL = DependencyService.Get<ShipmentDocumentStateBLL>();
			WebApiBLL = DependencyService.Get<WebApiBLL>();
			StationDatabaseDAL = new StationDatabaseDAL();
			ShipmentContentDatabaseDAL = new ShipmentContentDatabaseDAL();
			ShipmentOverviewDatabaseDAL = new ShipmentOverviewDatabaseDAL();
			ShipmentBLL = DependencyService.Get<ShipmentBLL>();
			EventLogger = DependencyService.Get<IEventLogger>();

			StationsContainerWebDAL.OnUnauthorized = this.WebApiBLL.HandleUnauthorizedResponse;
		}
		#endregion

		#region Fields

		#endregion

		#region Properties
		private ShipmentDocumentStateBLL ShipmentDocumentStateBLL { get; }
		private StationsContainerWebDAL StationsContainerWebDAL { get; }
		private StationDatabaseDAL StationDatabaseDAL { get; }
		private ShipmentOverviewDatabaseDAL ShipmentOverviewDatabaseDAL { get; }
		private ShipmentContentDatabaseDAL ShipmentContentDatabaseDAL { get; }
		private WebApiBLL WebApiBLL { get; }
		private ShipmentBLL ShipmentBLL { get; }
		private IEventLogger EventLogger { get; }
		#endregion

		#region Methods

		/// <summary>
		/// The source is chosen by the inherited IsWebServiceReachable flag. On any exception the
		/// result is marked failed, its list is cleared, and the Fix stations of the tour are
		/// deleted, so stations stored before the failure do not remain.
		/// </summary>
		public async Task<OperationResult<IReadOnlyList<StationEntity>>> GetStations(
			int tourNo)
		{
			var result = new OperationResult<IReadOnlyList<StationEntity>>();

			try
			{
				if(this.IsWebServiceReachable)
				{
					result = await GetStationsFromApi(tourNo);
				}
				else
				{
					result = GetStationsFromDatabase(tourNo);
				}
			}
			catch(Exception e)
			{
				this.EventLogger.Error(e, nameof(StationBLL));
				result.Success = false;
				result.Result = null;
				// DeleteStations catches and logs its own exceptions, so this cleanup cannot throw
				// out of the catch block.
				this.DeleteStations(tourNo);
			}
			finally
			{
				// Route-data listeners are notified on every path, including failure and the
				// offline read.
				this.ShipmentBLL.NotifyOnRouteDataChanged();
			}

			return result;
		}

		/// <summary>
		/// Save the given list of stations to the database
		/// </summary>
		/// <param name="stationsContainer">Container containing a list of stations which should be saved</param>
		/// <param name="tourType"/>
		/// <returns>Returns list of saved stations</returns>
		public List<StationEntity> CreateStations(StationsContainerEntity stationsContainer, TourType tourType)
		{
			List<StationEntity> result = new List<StationEntity>();

			// Without a tour number nothing is stored and an empty list is returned.
			if (stationsContainer.TourNo != null)
			{
				int webApiId = this.WebApiBLL.CurrentWebApi.EvlaTecId;
				int tourNo = (int)stationsContainer.TourNo;

				// The stations take the given tour type; FillStation passes it on to their shipments.
				stationsContainer.Stations.ForEach(s => s.TourType = tourType);
				result = CreateStations(stationsContainer, webApiId);
			}
			return result;
		}

		/// <summary>
		/// Copies the route data (stations and shipments) within the DB.
		/// </summary>
		/// <param name="tourNo">The tour no of the route in question.</param>
		/// <param name="sourceTourType">The source tour type of the route to copy.</param>
		/// <param name="targetTourType">The target tour type to copy the route to.</param>
		/// <remarks>
		/// If in DB there is already a route data with the given <paramref name="targetTourType"/>, 
		/// it will be deleted. Furthermore the shipment contents will also be copied.
		/// </remarks>
		public void CopyStations(int tourNo, TourType sourceTourType, TourType targetTourType)
		{
			try
			{
				this.DeleteStations(tourNo, targetTourType);

				// The target rows were deleted just above, so running the copy twice does not
				// leave the target data twice.
				var stations = this.StationDatabaseDAL.ReadByTourNo(tourNo, sourceTourType);

				if(stations != null)
				{
					foreach(var station in stations)
					{
						station.TourType = targetTourType;

						foreach(var shipment in station.Shipments)
						{
							shipment.TourType = targetTourType;
							// The content is looked up with sourceTourType explicitly, because the
							// shipment's own TourType was already switched to the target one line
							// above.
							var content = this.ShipmentContentDatabaseDAL.ReadByOrderId(shipment.OrderInternalNo, sourceTourType);

							if(content != null)
							{
								content.TourType = targetTourType;
								this.ShipmentContentDatabaseDAL.Create(content);
							}

							this.ShipmentOverviewDatabaseDAL.Create(shipment);
						}

						this.StationDatabaseDAL.Create(station);
					}
				}
			}
			catch(Exception ex)
			{
				// Errors are only logged. The method returns normally, and whatever was written to
				// the target before the failure stays.
				EventLogger.Error(ex, nameof(StationBLL));
			}
		}

		private List<StationEntity> CreateStations(
			StationsContainerEntity stationsContainerEntity, int webApiId)
		{
			List<StationEntity> result = new List<StationEntity>();

			// This is a deferred query that is enumerated twice, once by the loop and once by
			// ToList. Both passes yield the same station objects, so the changes made by
			// FillStation are present in the stored list. Station numbers 3, 1, 2 are stored in
			// the order 1, 2, 3.
			IEnumerable<StationEntity> sortedStations =
				stationsContainerEntity.Stations.OrderBy(p => p.StationsNo);
			foreach (StationEntity station in sortedStations)
			{
				FillStation(station, stationsContainerEntity, webApiId);
			}
			
			result = sortedStations.ToList();
			this.StationDatabaseDAL.CreateAll(result);

			return result;
		}

		/// <summary>
		/// The current service's EvlaTecId is used both as the web request key and as the owner id
		/// written onto every station and shipment.
		/// </summary>
		private async Task<OperationResult<IReadOnlyList<StationEntity>>> GetStationsFromApi(
			int tourNo)
		{
			var operationResult = new OperationResult<IReadOnlyList<StationEntity>>();
			OperationResult<StationsContainerEntity> gettedStationsContainer = null;

			int webApiId = this.WebApiBLL.CurrentWebApi.EvlaTecId;
			gettedStationsContainer = await this.StationsContainerWebDAL.ReadAsync(
				this.WebApiBLL.CurrentWebApi.EvlaTecId,
				tourNo);

			if (gettedStationsContainer.Success)
			{
				// The old cached Fix data is removed before the container is validated. An invalid
				// container therefore leaves the tour with no stored stations.
				DeleteContainerData(tourNo, TourType.Fix);

				if (IsContainerValid(gettedStationsContainer.Result))
				{
					operationResult.Result =
						CreateStations(gettedStationsContainer.Result, webApiId);
				}
				else
				{
					gettedStationsContainer.Result = null;
				}

				gettedStationsContainer.TransferOperationResultTo(operationResult);
			}

			return operationResult;
		}

		/// <summary>
		/// Any existing Shipments list is replaced. Each transport section id is matched against
		/// OrderInternalNo in the container's shipments, and the first match is copied, so two
		/// stations naming the same shipment get separate objects. Ids with no match add nothing.
		/// </summary>
		private void FillStation(StationEntity station, StationsContainerEntity stationsContainer, int webApiId)
		{
			station.AppSpedWebApiEntityId = webApiId;
			station.TourNo = stationsContainer.TourNo;
			station.TourId = stationsContainer.TourId;
			station.SearchText = stationsContainer.SearchText;
			station.Shipments = new List<ShipmentOverviewEntity>();
			foreach (TransportSectionEntity transportSection in station.TransportSectionIds)
			{
				ShipmentOverviewEntity shipmentOverviewEntity = stationsContainer.Shipments.FirstOrDefault(p => 
					p.OrderInternalNo == transportSection.TransportSectionId)
					.Copy();

				if(shipmentOverviewEntity != null)
				{
					shipmentOverviewEntity.AppSpedWebApiEntityId = webApiId;
					shipmentOverviewEntity.TourType = station.TourType;
					station.Shipments.Add(shipmentOverviewEntity);
				}
			}
		}

		/// <summary>
		/// The offline path always reads the Fix tour type and marks the result as coming from the
		/// cache.
		/// </summary>
		private OperationResult<IReadOnlyList<StationEntity>> GetStationsFromDatabase( int TourNo)
		{
			IReadOnlyList<StationEntity> stations = this.StationDatabaseDAL.ReadByTourNo(TourNo, TourType.Fix);

			var result =
				OperationResult<IReadOnlyList<StationEntity>>.Create(
					OperationResultSource.Cache,
					stations);

			return result;
		}

		/// <summary>
		/// Both lists must be present and non-empty. A container with stations but an empty
		/// Shipments list is invalid.
		/// </summary>
		private bool IsContainerValid(StationsContainerEntity containerEntity)
		{
			bool result = false;

			if (containerEntity != null &&
			   containerEntity.Shipments != null &&
			   containerEntity.Stations != null &&
			   containerEntity.Shipments.Count > 0 &&
			   containerEntity.Stations.Count > 0)
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Deletes the stations of the last cached tour, not of the requested one. Document states
		/// are wiped only when the tour changes. With cached tour 12 and a request for 15, tour
		/// 12's stations and all document states go. With a request for 12, only the stations go.
		/// Nothing is deleted when no tour number is cached.
		/// </summary>
		private void DeleteContainerData(int tourNo, TourType tourType)
		{
			int? lastCachedTourNo = this.WebApiBLL.CurrentWebApi?.CachedTourNo;

			if(lastCachedTourNo.HasValue)
			{
				this.DeleteStations(lastCachedTourNo.Value, tourType);

				if(lastCachedTourNo.Value != tourNo)
				{
					ShipmentDocumentStateBLL.DeleteAll();
				}
			}
		}

		/// <summary>
		/// For each shipment the content is deleted first (looked up by the station's tour type),
		/// then the shipment overview, and finally the station itself. Exceptions are logged, so a
		/// failure can leave the deletion partly done.
		/// </summary>
		private void DeleteStations(int tourNo, TourType tourType = TourType.Fix)
		{
			try
			{
				var stations = this.StationDatabaseDAL.ReadByTourNo(tourNo, tourType);

				if(stations != null)
				{
					foreach(StationEntity station in stations)
					{
						foreach(var shipment in station.Shipments)
						{
							var content = this.ShipmentContentDatabaseDAL.ReadByOrderId(shipment.OrderInternalNo, station.TourType);

							if(content != null)
							{
								this.ShipmentContentDatabaseDAL.Delete(content);
							}

							this.ShipmentOverviewDatabaseDAL.Delete(shipment);
						}

						this.StationDatabaseDAL.Delete(station);
					}
				}
			}
			catch(Exception ex)
			{
				EventLogger.Error(ex, nameof(StationBLL));
			}
		}

		/// <summary>
		/// Returns true only when every shipment has stored content. A station with no shipments
		/// yields true, because the empty list contains no false.
		/// </summary>
		protected override bool CheckIfDatabaseHasContent(StationEntity overview)
		{
			var result = new List<bool>();

			foreach(var shipmentOverview in overview.Shipments)
			{
				result.Add(
					this.ShipmentContentDatabaseDAL.CheckIfExistsByOrderId(
						shipmentOverview.OrderInternalNo,
						overview.TourType));
			}

			return !result.Contains(false);
		}

		/// <summary>
		/// Each shipment is checked in the database first and fetched through ShipmentBLL only when
		/// missing. The fetches are awaited one after another, and a failed fetch does not stop the
		/// rest. As above, an empty station yields true.
		/// </summary>
		protected override async Task<bool> GetContentByOverviewFromApiAsync(StationEntity overview)
		{
			var result = new List<bool>();

			foreach(var shipment in overview.Shipments)
			{
				var value = 
					this.ShipmentContentDatabaseDAL.CheckIfExistsByOrderId(shipment.OrderInternalNo, overview.TourType) ?
						true :  await this.ShipmentBLL.GetContentByOverview(shipment);

				result.Add(value);
			}

			return !result.Contains(false);
		}
		#endregion
	}
}
