using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.Models.Entities.Station
{
    /// <summary>
    /// Transport section assigned to a station via EvlaTecStationId.
    /// </summary>
    [DatabaseMapping(tableName: "AppSpedShipments")]
    public class TransportSectionEntity : BaseEntity
    {
        public int EvlaTecStationId { get; set; }
        public int TransportSectionId { get; set; }
        public int OrderInputType { get; set; }
        public int BorderId { get; set; }
    }
}
