/*
 * Keeps location coordinates in the local database, tracks the latest known position, and sends
 * pending coordinates to their web API. Sending goes through the base synchronization flow, which
 * calls the overrides here to select the records and to send each one.
 */
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.DAL.Database.Geolocation;
using EvlaTec.Core.DAL.Web.Geolocation;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Geolocation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvlaTec.Core.BLL
{
    public class LocationCoordinatesBLL : SynchronizableContentBLL<LocationCoordinatesEntity>
    {
        public LocationCoordinatesBLL() 
             : base(new LocationCoordinatesDatabaseDAL(), new LocationCoordinatesWebDAL())
        {
        }

        /// <summary>
        /// Returns null if DatabaseDal is not a LocationCoordinatesDatabaseDAL; the constructor
        /// passes that type to the base.
        /// </summary>
        public LocationCoordinatesDatabaseDAL CoordinatesDatabaseDAL => DatabaseDal as LocationCoordinatesDatabaseDAL;

        public void AddLatestCoordinates(LocationCoordinatesEntity location)
        {
            CoordinatesDatabaseDAL.AddLatestGeoposition(location);
        }

        public LocationCoordinatesEntity GetLatestCoordinates()
        {
            return CoordinatesDatabaseDAL.GetLatestGeoposition();
        }

        /// <summary>
        /// The latest position row was already sent; it is kept only to stamp statuses. Stop
        /// coordinates share the table but belong to no web API: they are not positions to send.
        /// </summary>
        protected override IReadOnlyList<LocationCoordinatesEntity> GetDataToSynchronize()
        {
            return base.GetDataToSynchronize()?.Where(s => !s.IsLatestGeoposition && s.AppSpedWebApiEntityId != 0).ToList();
        }

        protected override async Task<bool> SynchronizeSingleEntityAsync(LocationCoordinatesEntity entity, bool deleteAfterSuccesfulSync)
        {
            var operationResult = await WebDal.InsertAsync(entity);

            // After a successful send the row is deleted and re-added through
            // AddLatestGeoposition, so the last record sent becomes the stored latest position.
            if(operationResult.Success)
            {
                CoordinatesDatabaseDAL.Delete(entity);
                CoordinatesDatabaseDAL.AddLatestGeoposition(entity);
            }
            else
            {
                // A failed send only logs a warning; the row is left in the table.
                EventLogger.Warning($"Cannot synchronize an element of type {typeof(LocationCoordinatesEntity)} and ID={entity?.EvlaTecId}. The reason is: {operationResult.ResultRaport}", nameof(SynchronizeSingleEntityAsync));
            }
            return operationResult.Success;
        }
    }
}
