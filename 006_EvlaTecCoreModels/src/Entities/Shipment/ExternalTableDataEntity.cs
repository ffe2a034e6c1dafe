/*
 * Holds one name/value row attached to a shipment content through EvlaTecShipmentContentEntityId.
 * ShipmentContentEntity keeps these in its ExternalTableData list.
 */
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;

namespace EvlaTec.Core.Models.Entities.Shipment
{
    [DatabaseMapping(tableName: "AppSpedShipments")]
    public class ExternalTableDataEntity : WebApiBoundedBaseEntity
    {
        public int EvlaTecShipmentContentEntityId { get; set; }
        public bool IsRequired { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
