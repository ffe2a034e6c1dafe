/*
 * Supplies the web DAL layer with a web API entity whose authentication token is valid, refreshing
 * it from the server when needed. BindValidTokenAsync loads the stored entity through WebApiBLL
 * and runs the check inside IAsyncOperations.RunSynchronously. GetValidAuthenticationTokenAsync
 * decides whether the token must be renewed and, if so, fetches a fresh entity using the user ID.
 * UpdateWebApiFromResponse then merges the fresh settings and token into the stored entity and
 * saves it. Any exception is logged and turned into a failed result with a null entity.
 */
using EvlaTec.Core.BLL;
using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Web.WebApi;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.WebApi;
using AppSpedCore.Interfaces.Entities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL
{
    public class WebApiTokenBinding : DAL.Web.Core.ITokenBinding
    {
        private WebApiBLL m_WebApiBll;

        private WebApiWebDAL m_WebApiWebDal;

        private IEventLogger m_EventLogger;

        private IAsyncOperations m_AsyncOperations;

        public WebApiTokenBinding()
        {
            m_AsyncOperations = DependencyService.Get<IAsyncOperations>();
            m_WebApiBll = DependencyService.Get<WebApiBLL>();
            m_WebApiWebDal = new WebApiWebDAL();
            m_EventLogger = DependencyService.Get<IEventLogger>();
        }

        public async Task<OperationResult<WebApiEntity>> BindValidTokenAsync(int webApiEntityId)
        {
            var operationResult = new OperationResult<WebApiEntity>();

            try
            {
                // Both the lookup and the refresh sit inside the delegate, so the stored entity is
                // read when the delegate runs rather than when BindValidTokenAsync is called.
                Func<Task<OperationResult<WebApiEntity>>> actionToRun = async () =>
                {
                    var cachedEntity = m_WebApiBll.GetWebApiById(webApiEntityId);

                    return await this.GetValidAuthenticationTokenAsync(cachedEntity);
                };

                operationResult = await m_AsyncOperations.RunSynchronously(actionToRun);
            }
            catch (Exception e)
            {
                m_EventLogger.Error(e, nameof(WebApiTokenBinding));

                operationResult.Result = null;
                operationResult.Success = false;
            }

            return operationResult;
        }

        private async Task<OperationResult<WebApiEntity>> GetValidAuthenticationTokenAsync(WebApiEntity entity)
        {
            OperationResult<WebApiEntity> operationResult = new OperationResult<WebApiEntity>();

            try
            {
                operationResult.Result = entity;
                var validToken = operationResult?.Result?.EvlaTecWebApiTokenEntity;
                // A token counts as expired two minutes early. If the time now is T, a token
                // expiring at T plus 90 seconds is renewed, while one expiring at T plus 3 minutes
                // is kept.
                if (validToken == null || validToken.ExpirationDate < DateTimeOffset.UtcNow.Add(TimeSpan.FromMinutes(2)))
                {
                    // Without a user ID no request is made, Success is not set, and the report
                    // becomes WebApiTokenCannotBeGenerated.
                    if (m_WebApiBll.UserID.IsNullOrEmpty())
                    {
                        operationResult.ResultRaport = Common.Enumes.OperationResultRaport.WebApiTokenCannotBeGenerated;
                        return operationResult;
                    }

                    // If no stored entity was found, Result is null and reading its URL throws;
                    // the catch below logs it and returns a failed result.
                    var webRequestResult = await m_WebApiWebDal.ReadAsync(operationResult.Result.URL, m_WebApiBll.UserID);

                    webRequestResult.TransferOperationResultTo(operationResult);
                    if (!webRequestResult.Success)
                    {
                        return operationResult;
                    }

                    UpdateWebApiFromResponse(webRequestResult.Result, operationResult.Result);
                }
                else
                {
                    // validToken is non-null in this branch, so Success is true.
                    operationResult.Success = validToken != null;
                    operationResult.ResultRaport = Common.Enumes.OperationResultRaport.TokenIsStillValid;
                }
            }
            catch (Exception e)
            {
                m_EventLogger.Error(e, nameof(GetValidAuthenticationTokenAsync));

                operationResult.Result = null;
                operationResult.Success = false;
            }

            return operationResult;
        }

        private void UpdateWebApiFromResponse(WebApiEntity newEntity, WebApiEntity oldEntity)
        {
            if (newEntity.AppSpedWebApiSettingsEntity != null)
            {
                // A missing stored child gives ID 0, which lets AddOrUpdateWebApi
                // insert it as new.
                newEntity.AppSpedWebApiSettingsEntity.EvlaTecId = oldEntity.AppSpedWebApiSettingsEntity?.EvlaTecId ?? 0;
                // Points the settings at the stored web API, so the saved child links to the
                // existing parent row.
                newEntity.AppSpedWebApiSettingsEntity.AppSpedWebApiEntityId = oldEntity.EvlaTecId;
                oldEntity.AppSpedWebApiSettingsEntity = newEntity.AppSpedWebApiSettingsEntity;
            }

            if (newEntity.EvlaTecWebApiTokenEntity != null)
            {
                // Reusing the stored token's ID makes the save target the existing token row for
                // this web API.
                newEntity.EvlaTecWebApiTokenEntity.EvlaTecId = oldEntity.EvlaTecWebApiTokenEntity?.EvlaTecId ?? 0;
                newEntity.EvlaTecWebApiTokenEntity.AppSpedWebApiEntityId = oldEntity.EvlaTecId;
                oldEntity.EvlaTecWebApiTokenEntity = newEntity.EvlaTecWebApiTokenEntity;
            }

            m_WebApiBll.AddOrUpdateWebApi(oldEntity);
        }
    }
}
