/*
 * Talks to a web API's authentication endpoints and to a URL lookup service, wrapping each outcome
 * in an OperationResult. One method checks whether a user id is known, one resolves an endpoint
 * URL from an info number, and the login read takes a token and user name from response headers
 * and settings from the JSON body, which is then post-processed into template lists. Every public
 * method catches exceptions, logs them through the dependency service's event logger and returns
 * the result object as filled so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.WebApi;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Web.WebApi
{
    public class WebApiWebDAL
    {
        /// <summary>
        /// Exact text the validation endpoint returns, after JSON decoding, for a known user id;
        /// any other text counts as a wrong login.
        /// </summary>
        const string ValidUserResponseSign = "User id is valid.";

        /// <summary>
        /// Success mirrors the HTTP status, and Result is true only when the decoded body equals
        /// ValidUserResponseSign. A 401 marks a wrong login; other failing codes leave ResultRaport
        /// as the constructor set it.
        /// </summary>
        public async Task<OperationResult<bool>> ValidateUserIdExistsAsync(Uri webApiUri, string userId)
        {
            OperationResult<bool> operationResult = new OperationResult<bool>(OperationResultSource.WebApiRead);

            try
            {

                using (WebApiHttpClient httpClient = new WebApiHttpClient(webApiUri))
                {
                    // The user id is URL encoded, so a '+' prefix or reserved characters reach the
                    // server as typed.
                    string request = string.Format("api/Authentication/Validate?UserId={0}", Uri.EscapeDataString(userId));

                    HttpResponseMessage responseMessage = await httpClient.GetAsync(request);

                    if (operationResult.Success = responseMessage.IsSuccessStatusCode)
                    {
                        // The body is a JSON string literal, so it is deserialized to strip the
                        // quotes before the comparison.
                        string response = JsonConvert.DeserializeObject<string>(await responseMessage.Content.ReadAsStringAsync());
                        operationResult.ResultRaport = ValidUserResponseSign.Equals(response) ? OperationResultRaport.WebApiResponseOK : OperationResultRaport.WebApiResponseWrongUserLogin;
                        operationResult.Result = operationResult.ResultRaport == OperationResultRaport.WebApiResponseOK;
                    }
                    else
                    {
                        if (responseMessage.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            operationResult.ResultRaport = OperationResultRaport.WebApiResponseWrongUserLogin;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Xamarin.Forms.DependencyService.Get<IEventLogger>().Error(e);
            }

            return operationResult;
        }


        /// <summary>
        /// The request uses an absolute address, so the client is created without a base URI.
        /// Success is set only for a non-empty body with no '&lt;' character, which rules out an
        /// HTML page served with a success code; the body is then returned as it is.
        /// </summary>
        public async Task<OperationResult<string>> GetWebApiUrlByInfoNo(int infoNo)
        {
            OperationResult<string> operationResult = new OperationResult<string>(OperationResultSource.WebApiRead);

            try
            {
                using (new PerformanceMonitor(
                    "Getting Url a from https://portal.vendor.example/Downloads/AppSpedUrls.aspx?InfoNo={0}"))
                {
                    using (WebApiHttpClient httpClient = new WebApiHttpClient())
                    {
                        string requestUri = string.Format("https://portal.vendor.example/Downloads/AppSpedUrls.aspx?InfoNo={0}", infoNo);

                        HttpResponseMessage responseMessage = await httpClient.GetAsync(requestUri);

                        if (responseMessage.IsSuccessStatusCode)
                        {
                            string requestResult = await responseMessage.Content.ReadAsStringAsync();

                            if (!string.IsNullOrEmpty(requestResult) && requestResult.Contains("<") == false)
                            {
                                operationResult.Result = requestResult;
                                operationResult.Success = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Xamarin.Forms.DependencyService.Get<IEventLogger>().Error(e);
            }

            return operationResult;
        }

        /// <summary>
        /// The entity is created with the given URI before the request, so callers get the URL back
        /// even when the login fails. Token, user name and settings are read before Success is set,
        /// so an exception in any of these steps leaves Success at its initial value.
        /// </summary>
        public async Task<OperationResult<WebApiEntity>> ReadAsync(Uri webApiUri, string userId)
        {
            OperationResult<WebApiEntity> operationResult = new OperationResult<WebApiEntity>(OperationResultSource.WebApiRead);
            operationResult.Result = new WebApiEntity { URL = webApiUri };
            try
            {
                using (new PerformanceMonitor($"Getting WebApi config from {webApiUri}"))
                {
                    using (WebApiHttpClient httpClient = new WebApiHttpClient(webApiUri))
                    {
                        // The authentication id is the Base64 form of "userId:ticks" with the
                        // current UTC ticks; for example user abc with ticks 5 gives abc:5 and
                        // then YWJjOjU=. It is escaped because Base64 can contain '+', '/' and
                        // '='.
                        string request = string.Format("api/Authentication/Login?AuthenticationId={0}", Uri.EscapeDataString(GetAuthenticationIdForGettingTheToken(userId)));

                        HttpResponseMessage responseMessage = await httpClient.GetAsync(request);

                        if (responseMessage.IsSuccessStatusCode)
                        {
                            operationResult.Result.EvlaTecWebApiTokenEntity = GetToken(responseMessage);
                            operationResult.Result.UserName = GetUserName(responseMessage);
                            operationResult.Result.AppSpedWebApiSettingsEntity = await GetSettingsAsync(responseMessage);
                            operationResult.Success = true;
                            operationResult.ResultRaport = OperationResultRaport.WebApiResponseOK;
                        }
                        else
                        {
                            if (responseMessage.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                operationResult.ResultRaport = OperationResultRaport.WebApiResponseWrongUserLogin;
                            }
                            else
                            {
                                // Any other failing status becomes an exception so that the shared
                                // catch block logs it; ResultRaport then keeps its initial value.
                                throw new Exception(string.Format("There was an error during getting an authentication token: {0} Code: {1}.", responseMessage, responseMessage.StatusCode));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Xamarin.Forms.DependencyService.Get<IEventLogger>().Error(e);
            }

            return operationResult;
        }

        /// <summary>
        /// An interval of zero or below is replaced by 15. External table templates are built
        /// before named templates; either step can throw, and the exception reaches the catch block
        /// of ReadAsync.
        /// </summary>
        private async Task<WebApiSettingsEntity> GetSettingsAsync(HttpResponseMessage responseMessage)
        {
            WebApiSettingsEntity settingsEntity = JsonConvert.DeserializeObject<WebApiSettingsEntity>(await responseMessage.Content.ReadAsStringAsync());
            settingsEntity.ApiSynchronisationIntervall = settingsEntity.ApiSynchronisationIntervall <= 0
                ? 15
                : settingsEntity.ApiSynchronisationIntervall;

            ConvertExternalTablesTemplates(settingsEntity);
            ConvertNamedTemplated(settingsEntity);

            return settingsEntity;
        }

        /// <summary>
        /// Does nothing when PartialTemplates is null. Otherwise it keeps any NamedTemplates
        /// already deserialized and appends one entry per partial template key, tagged with the
        /// settings' EvlaTecId.
        /// </summary>
        private void ConvertNamedTemplated(WebApiSettingsEntity settingsEntity)
        {
            if (settingsEntity.PartialTemplates == null)
                return;

            settingsEntity.NamedTemplates = settingsEntity.NamedTemplates ??
                                            new List<NamedTemplateEntity>();
            foreach (var partialTemplate in settingsEntity.PartialTemplates)
            {
                settingsEntity.NamedTemplates.Add(NamedTemplateEntity.GetPatialTemplateEntity(settingsEntity.EvlaTecId, partialTemplate.Key, partialTemplate.Value));
            }
        }

        /// <summary>
        /// Runs only when StatusExTemplates is present, and then replaces ExternalTableTemplates
        /// with a new list.
        /// </summary>
        private void ConvertExternalTablesTemplates(WebApiSettingsEntity settingsEntity)
        {
            ExternalTableTemplateEntity externalTableTemplateEntity = null;
            if (settingsEntity.StatusExTemplates != null)
            {
                settingsEntity.ExternalTableTemplates = new List<ExternalTableTemplateEntity>();

                foreach (var statusExTemplateKey in settingsEntity.StatusExTemplates.Keys)
                {
                    // Keys must have the form A_B with two numeric parts, and the second part goes
                    // to the constructor first: key 3_7 yields (template, 7, 3). Keys with no
                    // underscore or several underscores are skipped, while non-numeric parts make
                    // Convert.ToInt32 throw a FormatException.
                    string[] splittedTableFieldNames = statusExTemplateKey.Split('_');
                    if (splittedTableFieldNames.Count() == 2)
                    {
                        externalTableTemplateEntity = new ExternalTableTemplateEntity(settingsEntity.StatusExTemplates[statusExTemplateKey],
                            Convert.ToInt32(splittedTableFieldNames[1]), Convert.ToInt32(splittedTableFieldNames[0]));
                        settingsEntity.ExternalTableTemplates.Add(externalTableTemplateEntity);
                    }
                }
            }
        }

        /// <summary>
        /// Both headers must be present, since HttpHeaders.GetValues throws
        /// InvalidOperationException for a missing header; only the first value is used.
        /// AssumeUniversal treats an expiry without a zone as UTC, and the parsed value comes back
        /// in local time.
        /// </summary>
        private WebApiTokenEntity GetToken(HttpResponseMessage responseMessage)
        {
            string token = responseMessage.Headers.GetValues("Token").First();
            string expiry = responseMessage.Headers.GetValues("TokenExpiry").First();
            return new WebApiTokenEntity(token, DateTime.Parse(expiry, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal));
        }

        /// <summary>
        /// Takes the first UserName header value; a missing header throws, as in GetToken.
        /// </summary>
        private string GetUserName(HttpResponseMessage responseMesssage)
        {
            return responseMesssage.Headers.GetValues("UserName").First();
        }

        private string GetAuthenticationIdForGettingTheToken(string userId)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", userId, DateTime.UtcNow.Ticks)));
        }
    }
}
