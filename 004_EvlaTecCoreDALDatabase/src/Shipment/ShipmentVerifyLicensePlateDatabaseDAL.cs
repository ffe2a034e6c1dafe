/*
 * Reports and sets whether a tour's license plate has been verified; every query filters by tour
 * number and web API entity id.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class ShipmentVerifyLicensePlateDatabaseDAL : WebApiBoundedDatabaseDAL<ShipmentVerifyLicensePlateEntity>
    {
        public bool IsAnyWithTourNo(int tourNo, int webApiEntityId)
        {
            return QueryExecutor.Execute(o
                => o.ExecuteScalar<int>("SELECT COUNT(*) FROM ShipmentVerifyLicensePlateEntity WHERE TourNo = ? AND AppSpedWebApiEntityId = ?", tourNo, webApiEntityId) > 0, nameof(IsAnyWithTourNo));
        }

        public bool GetIsLicensePlateVerified(int tourNo, int webApiEntityId)
        {
            // Reads IsVerified from one matching row; IsAnyWithTourNo tells whether such a row
            // exists at all.
            return QueryExecutor.Execute(o
                => o.ExecuteScalar<bool>("SELECT IsVerified FROM ShipmentVerifyLicensePlateEntity WHERE TourNo = ? AND AppSpedWebApiEntityId = ?", tourNo, webApiEntityId), nameof(GetIsLicensePlateVerified));
        }

        public void SetIsLicensePlateVerified(int tourNo, int webApiEntityId, bool value)
        {
            // The UPDATE changes every matching row and never inserts one; the affected row count
            // is discarded.
            QueryExecutor.Execute(o
                => o.Execute("UPDATE ShipmentVerifyLicensePlateEntity SET IsVerified = ? WHERE TourNo = ? AND AppSpedWebApiEntityId = ?", value, tourNo, webApiEntityId), nameof(SetIsLicensePlateVerified));
        }
    }
}
