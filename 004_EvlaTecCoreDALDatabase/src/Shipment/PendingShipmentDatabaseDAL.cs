/*
 * Stores PendingTourEntity records through the inherited web-API-bounded base class and adds no
 * behavior of its own.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class PendingShipmentDatabaseDAL : WebApiBoundedDatabaseDAL<PendingTourEntity>
    {
        public PendingShipmentDatabaseDAL()
        {

        }
    }
}
