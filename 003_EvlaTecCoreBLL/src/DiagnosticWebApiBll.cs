/*
 * Checks whether a web API can be used for a given phone number, and sends single coordinate
 * records to a web API. CheckWebApiIsReachable first probes the host through the platform
 * connectivity service. It asks the web DAL to validate the user ID only when the host answers.
 * SendLocationCoordinates binds the coordinates to the web API before inserting them.
 */
using EvlaTec.Core.BLL.Core.Extensions;
using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Web.Geolocation;
using EvlaTec.Core.DAL.Web.WebApi;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.WebApi;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL
{
    public class DiagnosticWebApiBll
    {
        private WebApiBLL m_WebApiBll;

        private WebApiWebDAL m_WebApiWebDal;

        private LocationCoordinatesWebDAL m_LocationCoordinatesWebDal;

        private IConnectivity m_Connectivity;

        public DiagnosticWebApiBll()
        {
            m_WebApiWebDal = new WebApiWebDAL();
            m_LocationCoordinatesWebDal = new LocationCoordinatesWebDAL();
            m_Connectivity = DependencyService.Get<IConnectivity>();
            m_WebApiBll = DependencyService.Get<WebApiBLL>();
        }

        public async Task<OperationResult<bool>> CheckWebApiIsReachable(Uri webApiUrl, string phoneNumber)
        {
            OperationResult<bool> operationResult = new OperationResult<bool>();

            // An unreachable host ends the check here with Success false, so no user-ID request is
            // made.
            operationResult.Success = await m_Connectivity.IsHostReachableAsync(webApiUrl);
            if(operationResult.Success)
            {
                (await m_WebApiWebDal.ValidateUserIdExistsAsync(webApiUrl, phoneNumber)).TransferOperationResultTo(operationResult);
            }

            return operationResult;
        }

        public async Task<OperationResult<bool>> SendLocationCoordinates(WebApiEntity webApiEntity, LocationCoordinatesEntity locationCoordinates)
        {
            OperationResult<bool> operationResult = new OperationResult<bool>();

            // BindToWebApi receives the target web API's EvlaTecId before InsertAsync sends the
            // record.
            locationCoordinates.BindToWebApi(webApiEntity.EvlaTecId);
            (await m_LocationCoordinatesWebDal.InsertAsync(locationCoordinates)).TransferOperationResultTo(operationResult);

            return operationResult;
        }
    }
}
