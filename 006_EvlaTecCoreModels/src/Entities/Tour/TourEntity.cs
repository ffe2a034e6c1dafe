/*
 * Base for StationEntity. It adds only TourType to WebApiBoundedBaseEntity.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.Models.Entities.Tour
{
    public class TourEntity : WebApiBoundedBaseEntity
    {
        public TourType TourType { get; set; }
    }
}
