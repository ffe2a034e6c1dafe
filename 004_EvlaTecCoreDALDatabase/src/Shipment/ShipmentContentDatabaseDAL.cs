/*
 * Persists shipment contents together with the rows attached to them. Loading and delivery
 * coordinates and a workflow are referenced from the content by their ids. Track-and-trace
 * positions, dispo infos and external table data point back to the content through
 * EvlaTecShipmentContentEntityId. The four protected overrides create, read, update and delete
 * those related rows, using one helper DAL per kind built in the constructor. ReadByOrderId runs
 * ReadChildrens on the row it finds, so the caller gets the content with its related rows.
 * DeleteByOrderId and CheckIfExistsByOrderId query the content table directly, and DeleteAll
 * removes one web API entity's contents of one tour type.
 */
using System.Collections.Generic;
using System.Linq;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class ShipmentContentDatabaseDAL : WebApiBoundedRelationalDatabaseDAL<ShipmentContentEntity>
    {
        /// <summary>
        /// Helper DALs owned by this instance, one per related row kind; the workflow helper is
        /// ShipmentWorkflowDatabaseDAL, whose overrides deal with a workflow's status settings.
        /// </summary>
        readonly DatabaseDAL<ShipmentCoordinateEntity> _shipmentCoordinateDatabaseDal;
        readonly ShipmentWorkflowDatabaseDAL _shipmentWorkFlowDal;
        readonly DatabaseDAL<ShipmentTrackAndTracePositionEntity> _shipmentTrackAndTracePositionDal;
        readonly DatabaseDAL<ShipmentWorkflowDispoInfoEntity> _shipmentWorkflowDispoInfoDal;
        readonly DatabaseDAL<ShipmentWorkflowEntity> _shipmentWorkflowDatabaseDal;
        readonly DatabaseDAL<ExternalTableDataEntity> _externalTableDataEntity;

        public ShipmentContentDatabaseDAL()
        {
            _shipmentCoordinateDatabaseDal = new DatabaseDAL<ShipmentCoordinateEntity>();
            _shipmentTrackAndTracePositionDal = new DatabaseDAL<ShipmentTrackAndTracePositionEntity>();
            _shipmentWorkFlowDal = new ShipmentWorkflowDatabaseDAL();
            _shipmentWorkflowDispoInfoDal = new DatabaseDAL<ShipmentWorkflowDispoInfoEntity>();
            _shipmentWorkflowDatabaseDal = new DatabaseDAL<ShipmentWorkflowEntity>();
            _externalTableDataEntity = new DatabaseDAL<ExternalTableDataEntity>();
        }

        /// <summary>
        /// Removes the order's content rows of every tour type, leaving their coordinate, workflow
        /// and list rows in the database; the row-count comparison is discarded.
        /// </summary>
        public void DeleteByOrderId(int? orderId)
        {
            Dal.QueryExecutor.Execute(o
                => o.Execute("DELETE FROM ShipmentContentEntity WHERE OrderId = ?", orderId) > 0, nameof(DeleteByOrderId));
        }

        /// <summary>
        /// The content of an order stored under the given tour type (any type for All), with its
        /// child rows; null when there is none.
        /// </summary>
        public ShipmentContentEntity ReadByOrderId(int? orderId, TourType tourType)
        {
            // The first bound value is true only for TourType.All, which makes the parenthesised
            // test pass for every row: All gives (true OR TourType = n), and any other type n
            // gives (false OR TourType = n). Without ORDER BY, which row LIMIT 1 picks among
            // several is not fixed.
            var entities = Dal.ReadAll("SELECT * FROM ShipmentContentEntity WHERE OrderId = ? AND (? OR TourType = ?) LIMIT 1", orderId, tourType == TourType.All, (int)tourType);
            // A null result from ReadAll and an empty list both end in a null return.
            var entity = entities?.FirstOrDefault();

            if (entity != null)
                ReadChildrens(entity);

            return entity;
        }

        /// <summary>
        /// Unlike ReadByOrderId, this compares TourType.All literally with the stored TourType
        /// value and does not treat it as a wildcard.
        /// </summary>
        public bool CheckIfExistsByOrderId(int? orderId, TourType tourType)
        {
            return Dal.QueryExecutor.Execute(o
                => o.ExecuteScalar<int>("SELECT COUNT(*) FROM ShipmentContentEntity WHERE OrderId = ? AND TourType = ?", orderId, (int)tourType) > 0, nameof(CheckIfExistsByOrderId));
        }

        /// <summary>
        /// Limits the removal to one web API entity and one tour type, passing the TourType column
        /// name and the enum's integer value as text.
        /// </summary>
        public void DeleteAll(int webApiEntityId, TourType tourType)
        {
            DeleteAllByWebApi(webApiEntityId, nameof(ShipmentContentEntity.TourType), ((int)tourType).ToString(), true);
        }

        /// <summary>
        /// Single references are created first, and their EvlaTecId is copied onto the content's id
        /// fields; ReadChildrens and DeleteChildrens find them only through those ids. List
        /// children get the content's EvlaTecId as their back-reference before they are created, so
        /// entity.EvlaTecId must already hold the content's key when this runs.
        /// </summary>
        protected override void CreateChildrens(ShipmentContentEntity entity)
        {
            if (entity.LoadingAddressCoordinate != null)
            {
                _shipmentCoordinateDatabaseDal.Create(entity.LoadingAddressCoordinate);
                entity.LoadingAddressCoordinateId = entity.LoadingAddressCoordinate.EvlaTecId;
            }

            if (entity.DeliveryAddressCoordinate != null)
            {
                _shipmentCoordinateDatabaseDal.Create(entity.DeliveryAddressCoordinate);
                entity.DeliveryAddressCoordinateId = entity.DeliveryAddressCoordinate.EvlaTecId;
            }

            if (entity.AppSpedWorkflowEntity != null)
            {
                _shipmentWorkFlowDal.Create(entity.AppSpedWorkflowEntity);
                entity.EvlaTecWorkflowEntityId = entity.AppSpedWorkflowEntity.EvlaTecId;
            }

            if (entity.Details != null)
            {
                entity.Details.ForEach(s =>
                {
                    s.EvlaTecShipmentContentEntityId = entity.EvlaTecId;
                    _shipmentTrackAndTracePositionDal.Create(s);
                });
            }

            if (entity.DispoInfos != null)
            {
                entity.DispoInfos.ForEach(s =>
                {
                    s.EvlaTecShipmentContentEntityId = entity.EvlaTecId;
                    _shipmentWorkflowDispoInfoDal.Create(s);
                });
            }

            if (entity.ExternalTableData != null)
            {
                entity.ExternalTableData.ForEach(s =>
                {
                    s.EvlaTecShipmentContentEntityId = entity.EvlaTecId;
                    _externalTableDataEntity.Create(s);
                });
            }
        }

        /// <summary>
        /// Single references are deleted by the ids stored on the content, where 0 means none. List
        /// children are deleted by back-reference only when the matching collection on the entity
        /// is non-null, so a content whose collections are null leaves those rows in place.
        /// </summary>
        protected override void DeleteChildrens(ShipmentContentEntity entity)
        {
            if (entity.LoadingAddressCoordinateId != 0)
            {
                _shipmentCoordinateDatabaseDal.Delete(entity.LoadingAddressCoordinateId.ToString(), nameof(ShipmentCoordinateEntity.EvlaTecId));
            }

            if (entity.DeliveryAddressCoordinateId != 0)
            {
                _shipmentCoordinateDatabaseDal.Delete(entity.DeliveryAddressCoordinateId.ToString(), nameof(ShipmentCoordinateEntity.EvlaTecId));
            }

            if (entity.EvlaTecWorkflowEntityId != 0)
            {
                _shipmentWorkFlowDal.Delete(entity.EvlaTecWorkflowEntityId.ToString(), nameof(ShipmentWorkflowEntity.EvlaTecId));
            }

            if (entity.Details != null)
            {
                DeleteChildrens(_shipmentTrackAndTracePositionDal, entity.EvlaTecId, nameof(ShipmentTrackAndTracePositionEntity.EvlaTecShipmentContentEntityId));
            }

            if (entity.DispoInfos != null)
            {
                DeleteChildrens(_shipmentWorkflowDispoInfoDal, entity.EvlaTecId, nameof(ShipmentWorkflowDispoInfoEntity.EvlaTecShipmentContentEntityId));
            }

            if (entity.ExternalTableData != null)
            {
                DeleteChildrens(_externalTableDataEntity, entity.EvlaTecId, nameof(ExternalTableDataEntity.EvlaTecShipmentContentEntityId));
            }
        }

        /// <summary>
        /// Single references load only for non-zero ids. The three lists are always replaced with
        /// the rows whose back-reference equals this content's EvlaTecId.
        /// </summary>
        protected override void ReadChildrens(ShipmentContentEntity entity)
        {
            if (entity.LoadingAddressCoordinateId != 0)
            {
                entity.LoadingAddressCoordinate = _shipmentCoordinateDatabaseDal.Read(entity.LoadingAddressCoordinateId);
            }

            if (entity.DeliveryAddressCoordinateId != 0)
            {
                entity.DeliveryAddressCoordinate = _shipmentCoordinateDatabaseDal.Read(entity.DeliveryAddressCoordinateId);
            }

            if (entity.EvlaTecWorkflowEntityId != 0)
            {
                entity.AppSpedWorkflowEntity = _shipmentWorkFlowDal.Read(entity.EvlaTecWorkflowEntityId);
            }

            entity.Details = GetChildrens(_shipmentTrackAndTracePositionDal, entity.EvlaTecId, nameof(ShipmentTrackAndTracePositionEntity.EvlaTecShipmentContentEntityId));
            entity.DispoInfos = GetChildrens(_shipmentWorkflowDispoInfoDal, entity.EvlaTecId, nameof(ShipmentWorkflowDispoInfoEntity.EvlaTecShipmentContentEntityId));
            entity.ExternalTableData = GetChildrens(_externalTableDataEntity, entity.EvlaTecId, nameof(ExternalTableDataEntity.EvlaTecShipmentContentEntityId));
            // ExtOrderFields is not loaded from storage; every read resets it to an empty
            // dictionary.
            entity.ExtOrderFields = new Dictionary<string, string>();
        }

        /// <summary>
        /// Writes back only the children already present on the entity and does not reassign ids or
        /// back-references; list items go to Update even if they were added after the content was
        /// created.
        /// </summary>
        protected override void UpdateChildrens(ShipmentContentEntity entity)
        {
            if (entity.LoadingAddressCoordinate != null)
            {
                _shipmentCoordinateDatabaseDal.Update(entity.LoadingAddressCoordinate);
            }

            if (entity.DeliveryAddressCoordinate != null)
            {
                _shipmentCoordinateDatabaseDal.Update(entity.DeliveryAddressCoordinate);
            }

            if (entity.AppSpedWorkflowEntity != null)
            {
                _shipmentWorkFlowDal.Update(entity.AppSpedWorkflowEntity);
            }

            if (entity.Details != null)
            {
                entity.Details.ForEach(s => _shipmentTrackAndTracePositionDal.Update(s));
            }

            if (entity.DispoInfos != null)
            {
                entity.DispoInfos.ForEach(s => _shipmentWorkflowDispoInfoDal.Update(s));
            }

            if (entity.ExternalTableData != null)
            {
                entity.ExternalTableData.ForEach(s => _externalTableDataEntity.Update(s));
            }
        }
    }
}
