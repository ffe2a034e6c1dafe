/*
 * Database names passed to DatabaseMappingAttribute; every entity class in this document that
 * carries the attribute uses one of these five to mark its database.
 */
namespace EvlaTec.Core.Models.Entities.Core
{
    public static class EntitiesConstants
    {
        public const string AppSpedChatDatabase = "AppSpedChat";
        public const string AppSpedEventsDatabase = "AppSpedEvents";
        public const string AppSpedConfigDatabase = "AppSpedConfig";
        public const string AppSpedGeolocationDatabase = "AppSpedGeolocation";
        public const string AppSpedShipmentsDatabase = "AppSpedShipments";
    }
}
