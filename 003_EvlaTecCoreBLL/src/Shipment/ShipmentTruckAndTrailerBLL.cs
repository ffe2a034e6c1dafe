/*
 * Tracks, per tour number, whether the license plate has been verified. Records are kept
 * separately for each web API configuration and use the id of the currently selected web API. The
 * upload and sync behaviour comes from the inherited base class.
 */
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.DAL.Web.Shipment;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models.Entities.Shipment;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Shipment
{
    public class ShipmentTruckAndTrailerBLL : SynchronizableContentBLL<ShipmentTruckAndTrailerEntity>
    {
        private ShipmentVerifyLicensePlateDatabaseDAL m_VerifyLicensePlateDatabaseDal;
        private WebApiBLL m_WebApiBll;

        /// <summary>
        /// This is read again on every use, so switching the current web API changes which
        /// verification records are seen.
        /// </summary>
        private int WebApiEntityId => m_WebApiBll.CurrentWebApi.EvlaTecId;


        public ShipmentTruckAndTrailerBLL() : base(new WebApiBoundedDatabaseDAL<ShipmentTruckAndTrailerEntity>(), new ShipmentTruckAndTrailerWebDAL())
        {
            m_VerifyLicensePlateDatabaseDal = new ShipmentVerifyLicensePlateDatabaseDAL();
            m_WebApiBll = DependencyService.Get<WebApiBLL>();
        }

        /// <summary>
        /// If a record already exists for this tour and web API, its flag is set to true; otherwise
        /// a new verified record is created.
        /// </summary>
        public void SetLicensePlateVerifiedForTourNo(int tourNo)
        {
            if (m_VerifyLicensePlateDatabaseDal.IsAnyWithTourNo(tourNo, WebApiEntityId))
            {
                m_VerifyLicensePlateDatabaseDal.SetIsLicensePlateVerified(tourNo, WebApiEntityId, true);
            }
            else
            {
                ShipmentVerifyLicensePlateEntity verifyLicensePlateEntity = new ShipmentVerifyLicensePlateEntity { AppSpedWebApiEntityId = WebApiEntityId, TourNo = tourNo, IsVerified = true };

                m_VerifyLicensePlateDatabaseDal.Create(verifyLicensePlateEntity);
            }
        }

        public bool IsLicensePlateVerifiedForTourNo(int tourNo)
        {
            // A tour with no record counts as not verified.
            return m_VerifyLicensePlateDatabaseDal.IsAnyWithTourNo(tourNo, WebApiEntityId) && m_VerifyLicensePlateDatabaseDal.GetIsLicensePlateVerified(tourNo, WebApiEntityId);
        }

    }
}
