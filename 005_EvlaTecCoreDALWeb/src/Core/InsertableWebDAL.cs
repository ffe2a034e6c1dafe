using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Web.Core
{
    /// <summary>
    /// Manager pentru operații DB de inserare in baza de date
    /// </summary>
    /// <typeparam name="T">Tip entitate</typeparam>
    public abstract class InsertableWebDAL<T> : WebDALBase<T> where T : AppSpedCore.Interfaces.Entities.IWebApiBoundedBaseEntity
    {
        #region Public methods

        /// <summary>
        /// Inserează o entitate în baza de date asincron (API + JSON serializer)
        /// </summary>
        /// <param name="entity"><see cref="T"/> Reprezentare un entitate</param>
        /// <returns><see cref="Task{OperationResult}"/> Rezultat inserare</returns>
        public abstract Task<OperationResult<string>> InsertAsync(T entity);
        #endregion

        #region Protected methods

        /// <summary>
        /// Metodă generică de inserare ce poate primi orice entitate definită
        /// </summary>
        /// <param name="entity">Entitate de inserat pe server</param>
        /// <param name="apiRequest">Cerere API</param>
        /// <param name="serializer">Expresia pentru serializator</param>
        /// <returns><see cref="Task{OperationResult}"/> Rezultat inserare</returns>
        protected async Task<OperationResult<string>> InsertEntityAsync(T entity, string apiRequest, Expression<Func<T, string>> serializer = null)
        {
            OperationResult<string> webResult = new OperationResult<string>();

            try
            {
                WebApiAccessProvider webApiAccess = new WebApiAccessProvider(entity.AppSpedWebApiEntityId);
                // A custom serializer takes priority. If it returns null, the whole entity is
                // serialized instead. The expression is compiled again on every call.
                var jsonEntity = serializer?.Compile().Invoke(entity) ?? SerializeEntity(entity);

                // The path stays relative at this point, and the provider later joins it to the
                // token's base URL.
                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, apiRequest);
                httpRequest.Content = new StringContent(jsonEntity, Encoding.UTF8, "application/json");

                webResult = await webApiAccess.ExecuteAsync(httpRequest);

                // The result is still returned to the caller after OnUnauthorized has run.
                if(webResult.ResultRaport == Common.Enumes.OperationResultRaport.Unauthorized)
                {
                    __HandleOnUnauthorized();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the serializer, is logged and turned into a
                // failed result instead of being thrown. ResultRaport keeps whatever value it had.
                DependencyService.Get<IEventLogger>().Error(ex, nameof(InsertableWebDAL<T>));
                webResult.Success = false;
            }

            return webResult;
        }

        #endregion

        #region Private methods

        private string SerializeEntity(T entity)
        {
            return JsonConvert.SerializeObject(entity);
        }

        #endregion
    }
}
