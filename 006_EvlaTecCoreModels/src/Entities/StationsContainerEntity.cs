/*
 * Wraps the stations and shipment overviews of one tour with its TourId, TourNo and SearchText.
 * Unlike the other entities here, it has no DatabaseMapping attribute. Both lists are [Ignore]d.
 */
using System.Collections.Generic;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities
{
    public class StationsContainerEntity : WebApiBoundedBaseEntity
    {
        public int? TourId { get; set; }
        public int? TourNo { get; set; }
        public string SearchText { get; set; }

        [Ignore]
        public List<StationEntity> Stations { get; set; }

        [Ignore]
        public List<ShipmentOverviewEntity> Shipments { get; set; }
    }
}
