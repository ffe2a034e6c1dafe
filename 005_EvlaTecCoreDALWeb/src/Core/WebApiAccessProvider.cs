/*
 * Sends one HTTP request to the web service for a given entity id. It first binds a valid token
 * through ITokenBinding, then sets the language and authorization headers, rebases the relative
 * request URI on the token URL and sends it through one shared WebApiHttpClient. The HTTP outcome
 * is folded into an OperationResult<string> as Success, the body, the media type and a
 * ResultRaport category. Exceptions are logged and turned into Success = false rather than thrown,
 * so callers only inspect the result.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Web.Interfaces;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.WebApi;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Web.Core
{
    /// <summary>
    /// Implementare a <see cref="IWebApiAccessProvider"/> pentru acces direct la serviciul web
    /// </summary>
    public class WebApiAccessProvider : IWebApiAccessProvider
    {
        #region Private variables

        /// <summary>
        /// Static, so every provider instance sends through the same client and its default Accept
        /// header. The field type is WebApiHttpClient, which makes the hiding SendAsync with API
        /// tracing run.
        /// </summary>
        private static WebApiHttpClient WebApiAccess = new WebApiHttpClient();
        /// <summary>
        /// Resolved once, when the type is first used, and shared by all instances.
        /// </summary>
        private static ICultureInfoManager CultureInfoManager = DependencyService.Get<ICultureInfoManager>();
        private int m_WebApiEntityId;
        private ITokenBinding m_WebApiTokenBinding;

        #endregion

        #region Constructor

        /// <summary>
        /// The id is kept and passed to BindValidTokenAsync on each call, so one provider serves
        /// one web API entity.
        /// </summary>
        public WebApiAccessProvider(int webApiEntityId)
        {
            m_WebApiEntityId = webApiEntityId;
            m_WebApiTokenBinding = DependencyService.Get<ITokenBinding>();
        }

        #endregion

        #region IWebApiAccess

        /// <summary>
        /// Execută o cerere către serviciul web
        /// </summary>
        /// <param name="request">Cererea de a fi executată</param>
        /// <returns><see cref="Task"/><see cref="OperationResult"/> Rezultat endpoint WebService</returns>
        public async Task<OperationResult<string>> ExecuteAsync(HttpRequestMessage request)
        {
            OperationResult<string> operationResult = new OperationResult<string>();

            try
            {
                // When token binding fails, its status is copied into the result at the next step
                // and no request is sent.
                var webApiToken = await m_WebApiTokenBinding.BindValidTokenAsync(m_WebApiEntityId);

                webApiToken.TransferOperationResultTo(operationResult);

                if (webApiToken.Success)
                {
                    // The scope covers headers, sending and reading the body. Its key is the
                    // relative string, because RequestUri is replaced inside the scope.
                    using (new PerformanceMonitor(request.RequestUri.OriginalString))
                    {
                        // The request passed in is changed in place, so each call needs a fresh
                        // HttpRequestMessage; ExecuteGetRequestAsync builds a new one every time.
                        request.Headers.Add("Accept-Language", CultureInfoManager.GetAppCultureInfo().TwoLetterISOLanguageName);
                        // The credential is the Base64 of "UserId:token", built by
                        // GetAuthenticationIdForRequests.
                        request.Headers.Add("Authorization", $"{WebApiHeaderType.Token} {GetAuthenticationIdForRequests(webApiToken.Result.EvlaTecWebApiTokenEntity.Token)}");

                        //Setează URL-ul de bază
                        request.RequestUri = new Uri(webApiToken.Result.URL, request.RequestUri);

                        var responseMessage = await WebApiAccess.SendAsync(request);

                        //In caz că s-a executat cu succes
                        if ((operationResult.Success = responseMessage.IsSuccessStatusCode) == true)
                        {
                            operationResult.Result = await responseMessage.Content.ReadAsStringAsync();
                            operationResult.ContentType = responseMessage.Content.Headers?.ContentType?.MediaType;
                        }

                        // Evaluated after Success is set, so a 2xx response always maps to Normal.
                        operationResult.ResultRaport = GetRequestRaport(operationResult.Success, responseMessage.StatusCode);

                        if(operationResult.ResultRaport != OperationResultRaport.Normal)
                        {
                            // Logged after the rebasing, so the entry shows the full absolute URI.
                            DependencyService.Get<IEventLogger>().Info($"Request result code: {responseMessage.StatusCode} - {request.Method} {request.RequestUri}", nameof(ExecuteAsync));
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                operationResult.Success = false;
                DependencyService.Get<IEventLogger>().Error(ex, nameof(ExecuteAsync));
            }

            return operationResult;
        }

        /// <summary>
        /// Execută o cerere GET către serviciul web
        /// </summary>
        /// <param name="apiRequest">Cerere API</param>
        /// <returns><see cref="Task"/><see cref="OperationResult"/> Rezultat endpoint WebService</returns>
        public async Task<OperationResult<string>> ExecuteGetRequestAsync(string apiRequest)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, apiRequest);
            return await ExecuteAsync(requestMessage);
        }

        /// <summary>
        /// Maps failures to a category. A 401 becomes Unauthorized, and codes outside the four
        /// listed, such as 404, become Unknown. When isSuccess is true the code is ignored.
        /// </summary>
        private OperationResultRaport GetRequestRaport(bool isSuccess, HttpStatusCode code)
        {
            OperationResultRaport raport = OperationResultRaport.Normal;

            if(!isSuccess)
            {
                switch(code)
                {
                    case HttpStatusCode.Unauthorized:
                        raport = OperationResultRaport.Unauthorized;
                        break;
                    case HttpStatusCode.BadRequest:
                        raport = OperationResultRaport.BadRequest;
                        break;
                    case HttpStatusCode.InternalServerError:
                        raport = OperationResultRaport.InternalServerError;
                        break;
                    case HttpStatusCode.RequestTimeout:
                        raport = OperationResultRaport.RequestTimeout;
                        break;
                    default:
                        raport = OperationResultRaport.Unknown;
                        break;
                }
            }

            return raport;
        }

        /// <summary>
        /// Encodes "UserId:token" as UTF-8 and then Base64. For user "7" and token "abc", the bytes
        /// of "7:abc" give "NzphYmM=".
        /// </summary>
        private string GetAuthenticationIdForRequests(string tokenId)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes($"{Settings.UserId}:{tokenId}"));
        }

        #endregion
    }
}
