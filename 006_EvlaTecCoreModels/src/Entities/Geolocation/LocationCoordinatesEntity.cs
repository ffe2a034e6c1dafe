/*
 * Stores one location fix in the geolocation database with date, latitude, longitude, an optional
 * tour number, an activity type and a latest-position flag.
 */
using System;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using SQLite;

namespace EvlaTec.Core.Models.Entities.Geolocation
{
    [DatabaseMapping(EntitiesConstants.AppSpedGeolocationDatabase)]
    public class LocationCoordinatesEntity : WebApiBoundedBaseEntity
    {
        [NotNull]
        public DateTime Date { get; set; }
        [NotNull]
        public double Latitude { get; set; }
        [NotNull]
        public double Longitude { get; set; }
        /// <summary>
        /// Nullable, so a fix can be saved with no tour number at all.
        /// </summary>
        public int? TourNo { get; set; }
        public bool IsLatestGeoposition { get; set; }
        public UserActivityType ActivityType { get; set; }
    }
}
