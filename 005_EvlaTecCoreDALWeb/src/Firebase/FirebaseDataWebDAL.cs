/*
 * Registers a device messaging token by posting it, with the OS value, as query parameters to the
 * web service.
 */
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Firebase;
using System.Threading.Tasks;
using System.Net.Http;

namespace EvlaTec.Core.DAL.Web.Firebase
{
    public class FirebaseDataWebDAL : InsertableWebDAL<FirebaseTokenEntity>
    {
        #region Methods

        public override async Task<OperationResult<string>> InsertAsync(FirebaseTokenEntity entity)
        {
            WebApiAccessProvider webApiAccess = new WebApiAccessProvider(entity.AppSpedWebApiEntityId);
            // The OS enum is written as its integer value.
            var request = string.Format(ApiRequestTemplates.SaveFirebaseCloudMessagingTokenRequest, entity.Token, (int)entity.OS);
            // The POST has no body, and InsertEntityAsync is bypassed, so a 401 here does not
            // raise OnUnauthorized.
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, request);
            return await webApiAccess.ExecuteAsync(httpRequest);
        }

        #endregion
    }
}
