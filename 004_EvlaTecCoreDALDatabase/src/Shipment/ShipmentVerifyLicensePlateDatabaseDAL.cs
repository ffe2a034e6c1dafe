using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    /// <summary>
    /// Holds per-tour licence-plate check flags for each server account.
    /// </summary>
    public class ShipmentVerifyLicensePlateDatabaseDAL : WebApiBoundedDatabaseDAL<ShipmentVerifyLicensePlateEntity>
    {
        /// <summary>
        /// Sets the flag on every row matching the tour and account; nothing happens when no row
        /// matches.
        /// </summary>
        public void SetIsLicensePlateVerified(int tourNo, int webApiEntityId, bool value)
        {
            QueryExecutor.Execute(o
                => o.Execute("UPDATE ShipmentVerifyLicensePlateEntity SET IsVerified = ? WHERE TourNo = ? AND AppSpedWebApiEntityId = ?", value, tourNo, webApiEntityId), nameof(SetIsLicensePlateVerified));
        }
    }
}
