/*
 * Keeps a single row flagged as the latest geoposition: new coordinates overwrite that row when
 * one exists, or become a new flagged row otherwise.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Geolocation;
using System;

namespace EvlaTec.Core.DAL.Database.Geolocation
{
    public class LocationCoordinatesDatabaseDAL : WebApiBoundedDatabaseDAL<LocationCoordinatesEntity>
    {
        public void AddLatestGeoposition(LocationCoordinatesEntity entity)
        {
            var latestGeoposition = GetLatestGeoposition();
            if (latestGeoposition != null)
            {
                entity.IsLatestGeoposition = true;
                // Taking the existing id makes Update rewrite that row instead of adding a second
                // flagged one; Date is not set on this path.
                entity.EvlaTecId = latestGeoposition.EvlaTecId;
                Update(entity);
            }
            else
            {
                entity.IsLatestGeoposition = true;
                entity.Date = DateTime.Now;
                Create(entity);
            }
        }

        public LocationCoordinatesEntity GetLatestGeoposition()
        {
            // Matches rows whose flag column equals 1 and returns the first, or null when none
            // exists.
            return Read("1", "IsLatestGeoposition");
        }
    }
}
