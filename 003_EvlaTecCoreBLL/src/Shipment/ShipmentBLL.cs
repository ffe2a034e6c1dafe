/*
 * Loads the shipment overviews of a tour from the web API when it is reachable, or else from the
 * local database, and keeps a local copy of overviews and their content keyed by order number and
 * tour type. A successful web read replaces the Workflow overviews of the previously cached tour
 * with the new ones and clears all document states when the tour number changes. After either
 * read, RouteDataInCacheChanged reports whether any overviews remain stored for the current web
 * API. Content is fetched from the web per overview and read back from the database through the
 * overview's order id. Errors are logged and turned into failed results instead of being thrown.
 */
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.DAL.Web.Shipment;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvlaTec.Core.BLL.Shipment
{
	public class ShipmentBLL : CachableBLL<ShipmentOverviewEntity, ShipmentContentEntity>
	{
		private ShipmentOverviewDatabaseDAL m_ShipmentOverviewDatabaseDal;
		private ShipmentContentDatabaseDAL m_ShipmentContentDatabaseDal;

		private ShipmentOverviewWebDAL m_ShipmentOverviewWebDal;
		private ShipmentContentWebDAL m_ShipmentContentWebDal;

		private ShipmentDocumentStateBLL m_ShipmentDocumentStateBLL;
		private ShipmentWorkflowDatabaseDAL m_ShipmentWorkflowDatabaseDAL;
		private ShipmentWorkflowStatusSettingsDatabaseDAL m_ShipmentWorkflowStatusSettingDatabaseDAL;
		private WebApiBLL m_WebApiBll;
		private IEventLogger m_EventLogger;

		public ShipmentBLL() : base()
		{
			m_ShipmentOverviewDatabaseDal = new ShipmentOverviewDatabaseDAL();
			m_ShipmentContentDatabaseDal = new ShipmentContentDatabaseDAL();
			m_ShipmentOverviewWebDal = new ShipmentOverviewWebDAL();
			m_ShipmentContentWebDal = new ShipmentContentWebDAL();
			// The document state store, web API and logger are resolved through DependencyService
			// rather than constructed here.
			m_ShipmentDocumentStateBLL = Xamarin.Forms.DependencyService.Get<ShipmentDocumentStateBLL>();
			m_ShipmentWorkflowDatabaseDAL = new ShipmentWorkflowDatabaseDAL();
			m_ShipmentWorkflowStatusSettingDatabaseDAL = new ShipmentWorkflowStatusSettingsDatabaseDAL();

			m_WebApiBll = Xamarin.Forms.DependencyService.Get<WebApiBLL>();
			m_EventLogger = Xamarin.Forms.DependencyService.Get<IEventLogger>();

			// Both web DALs hand unauthorized responses to the web API handler, so that handling
			// lives in one place.
			m_ShipmentOverviewWebDal.OnUnauthorized = m_WebApiBll.HandleUnauthorizedResponse;
			m_ShipmentContentWebDal.OnUnauthorized = m_WebApiBll.HandleUnauthorizedResponse;
		}

		/// <summary>
		/// The argument is the value of IsAnyRouteDataInCache at the moment the event is raised.
		/// </summary>
		public event EventHandler<bool> RouteDataInCacheChanged;

		/// <summary>
		/// Runs a database query on every access and needs CurrentWebApi to be set.
		/// </summary>
		public bool IsAnyRouteDataInCache => m_ShipmentOverviewDatabaseDal.IsAnyByWebApi(m_WebApiBll.CurrentWebApi.EvlaTecId);

		/// <summary>
		/// The notification fires on both paths and also after a failed web read, so listeners
		/// always see the current cache state. tourId reaches only the web read.
		/// </summary>
		public async Task<OperationResult<IReadOnlyList<ShipmentOverviewEntity>>> GetShipmentOverviewsByRouteIdAsync(int tourNo, int tourId = 0)
		{
			var result = new OperationResult<IReadOnlyList<ShipmentOverviewEntity>>();

			try
			{
				// IsWebServiceReachable comes from CachableBLL and picks the source. A web result
				// also refreshes the database copy.
				if (IsWebServiceReachable)
				{
					result = await GetShipmentOverviewsFromWebAsync(tourNo, tourId);
				}
				else
				{
					result = GetShipmentOverviewsFromDbAsync(tourNo, tourId);
				}

				NotifyOnRouteDataChanged();
			}
			catch (Exception ex)
			{
				m_EventLogger.Error(ex, nameof(ShipmentBLL));

				result.Success = false;
				result.Result = null;
			}

			return result;
		}

		/// <summary>
		/// Reads only the database. Success is false both when the overview has no order id (0 is
		/// returned) and when no content is stored for that order and tour type.
		/// </summary>
		public OperationResult<ShipmentContentEntity> GetShipmentContentById(int overviewId, TourType tourType)
		{
			ShipmentContentEntity shipmentContent = null;
			OperationResult<ShipmentContentEntity> result = new OperationResult<ShipmentContentEntity>();

			try
			{
				int orderId = m_ShipmentOverviewDatabaseDal.ReadOrderIdByOverviewId(overviewId);
				if (orderId != 0)
				{
					shipmentContent = m_ShipmentContentDatabaseDal.ReadByOrderId(orderId, tourType);
				}

				result.Result = shipmentContent;
				result.Success = shipmentContent != null;
			}
			catch (Exception ex)
			{
				m_EventLogger.Error(ex, nameof(ShipmentBLL));

				result.Success = false;
				result.Result = null;
			}

			return result;
		}

		/// <summary>
		/// Failures are only logged, so the caller cannot tell whether the update was stored.
		/// </summary>
		public void UpdateOverview(ShipmentOverviewEntity overviewEntity)
		{
			try
			{
				m_ShipmentOverviewDatabaseDal.Update(overviewEntity);
			}
			catch (Exception ex)
			{
				m_EventLogger.Error(ex, nameof(ShipmentBLL));
			}
		}

		/// <summary>
		/// Always goes to the web API without checking the database first. It returns false when
		/// the order number is null, when no content comes back, or when an exception is logged.
		/// </summary>
		public async Task<bool> GetContentByOverview(ShipmentOverviewEntity overview)
		{
			bool result = false;
			try
			{
				result = await GetContentByOverviewFromApiAsync(overview);
			}
			catch (Exception ex)
			{
				m_EventLogger.Error(ex, nameof(ShipmentBLL));
			}
			
			return result;
		}

		public void NotifyOnRouteDataChanged()
		{
			RouteDataInCacheChanged?.Invoke(this, IsAnyRouteDataInCache);
		}

		/// <summary>
		/// The target tour type is cleared first, so repeated copies do not pile up duplicates. The
		/// overview objects read from the source are retyped in place and then created under the
		/// target type.
		/// </summary>
		public void CopyOverviews(int tourNo, TourType sourceTourType, TourType targetTourType)
		{
			try
			{
				DeleteOverviews(tourNo, targetTourType);

				var overviews = m_ShipmentOverviewDatabaseDal.ReadByTourNo(tourNo, sourceTourType);
				if (overviews != null)
				{
					foreach (var overview in overviews)
					{
						overview.TourType = targetTourType;

						// Copy shipment content by OrderInternalNo
						if (overview.OrderInternalNo.HasValue)
						{
							// sourceTourType is passed explicitly because overview.TourType was
							// already set to the target type a few lines above.
							var sourceContent = m_ShipmentContentDatabaseDal.ReadByOrderId(overview.OrderInternalNo.Value, sourceTourType);
							if (sourceContent != null)
							{
								sourceContent.TourType = targetTourType;
								m_ShipmentContentDatabaseDal.Create(sourceContent);
							}
						}

						m_ShipmentOverviewDatabaseDal.Create(overview);
					}
				}
			}
			catch (Exception ex)
			{
				m_EventLogger.Error(ex, nameof(ShipmentBLL));
			}
		}

		/// <summary>
		/// The default Workflow type is what GetShipmentOverviewsFromWebAsync relies on when it
		/// passes only a tour number. Content is deleted before its overview while the order number
		/// is still at hand. An exception stops the loop, and overviews that were already deleted
		/// stay deleted.
		/// </summary>
		private void DeleteOverviews(int tourNo, TourType tourType = TourType.Workflow)
		{
			try
			{
				var overviews = m_ShipmentOverviewDatabaseDal.ReadByTourNo(tourNo, tourType);
				if (overviews != null)
				{
					foreach (var overview in overviews)
					{
						if (overview.OrderInternalNo.HasValue)
						{
							var content = m_ShipmentContentDatabaseDal.ReadByOrderId(overview.OrderInternalNo.Value, tourType);
							if (content != null)
							{
								m_ShipmentContentDatabaseDal.Delete(content);
							}
						}

						m_ShipmentOverviewDatabaseDal.Delete(overview);
					}
				}
			}
			catch (Exception ex)
			{
				m_EventLogger.Error(ex, nameof(ShipmentBLL));
			}
		}

		/// <summary>
		/// Runs synchronously. It always reads the Workflow tour type and marks the result as
		/// coming from the database.
		/// </summary>
		private OperationResult<IReadOnlyList<ShipmentOverviewEntity>> GetShipmentOverviewsFromDbAsync(int tourNo, int tourId)
		{
			var result = new OperationResult<IReadOnlyList<ShipmentOverviewEntity>>();
			try
			{
				// Temporary uses TourType.Workflow for all.
				var overviews = m_ShipmentOverviewDatabaseDal.ReadByTourNo(tourNo, TourType.Workflow);
				// A null list from the DAL is passed into Create as it is.
				result = OperationResult<IReadOnlyList<ShipmentOverviewEntity>>.Create(OperationResultSource.Database, overviews);
			}
			catch (Exception ex)
			{
				m_EventLogger.Error(ex, nameof(ShipmentBLL));

				result.Result = null;
				result.Success = false;
			}

			return result;
		}

		/// <summary>
		/// The previously cached tour number is captured before the read. A failed read leaves the
		/// database untouched and returns the failed result.
		/// </summary>
		private async Task<OperationResult<IReadOnlyList<ShipmentOverviewEntity>>> GetShipmentOverviewsFromWebAsync(int tourNo, int tourId)
		{
			var previousCachedTour = m_WebApiBll.CurrentWebApi?.CachedTourNo;
			var operationResult = await m_ShipmentOverviewWebDal.ReadAsync(tourNo, tourId, m_WebApiBll.CurrentWebApi.EvlaTecId);
			if (operationResult.Success)
			{
				if (previousCachedTour != null)
				{
					// For example, if the previous tour was 12 and the requested one is 15, the
					// Workflow overviews of 12 and all document states are deleted. With 15 and
					// 15, the overviews are replaced and the document states are kept.
					DeleteOverviews(previousCachedTour.Value);

					if (previousCachedTour != tourNo)
					{
						m_ShipmentDocumentStateBLL.DeleteAll();
					}
				}

				// The new overviews are stored with the requested tour number and the current
				// EvlaTecId.
				m_ShipmentOverviewDatabaseDal.Create(operationResult.Result, tourNo, m_WebApiBll.CurrentWebApi.EvlaTecId);
			}

			return operationResult;
		}

		#region CachableBLL implementation

		protected override bool CheckIfDatabaseHasContent(ShipmentOverviewEntity overview)
		{
			// Checks by order number and tour type, the same key that ReadByOrderId uses.
			return m_ShipmentContentDatabaseDal.CheckIfExistsByOrderId(overview.OrderInternalNo, overview.TourType);
		}

		/// <summary>
		/// A null order number returns false without any web call. The insert inside the
		/// PerformanceMonitor scope is timed.
		/// </summary>
		protected override async Task<bool> GetContentByOverviewFromApiAsync(ShipmentOverviewEntity overview)
		{
			if (overview.OrderInternalNo == null)
			{
				return false;
			}

			var success = false;
			ShipmentContentEntity shipmentContent = await m_ShipmentContentWebDal.ReadAsync(overview, true);

			var message = string.Format("Inserts shipment content for OrderId: {0}", overview.OrderInternalNo);
			using (new PerformanceMonitor(message, nameof(GetContentByOverviewFromApiAsync)))
			{
				if (shipmentContent != null)
				{
					// Set TourNo, otherwise NotNull constraint will be violated.
					shipmentContent.TourNo = overview.TourNo;
					// Copying the overview's tour type lets ReadByOrderId and
					// CheckIfDatabaseHasContent find this row under the same type later.
					shipmentContent.TourType = overview.TourType;

					m_ShipmentContentDatabaseDal.Create(shipmentContent);
					success = true;
				}
			}

			return success;
		}

		#endregion CachableBLL implementation
	}
}
