/*
 * HttpClient subclass that asks for JSON responses by default. When Settings.IsAPITracingEnabled
 * is set, it writes a trace of each request, its body and its response to the event logger. Its
 * GetAsync and SendAsync hide the base methods with new, so tracing happens only through a
 * reference typed as WebApiHttpClient. A call through an HttpClient reference goes straight to the
 * base class untraced.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Interfaces.Helpers;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Web.Core
{
    /// <summary>
    /// Clasă pentru accesarea serviciului web
    /// </summary>
    public class WebApiHttpClient : HttpClient
    {
        #region Constructors
        /// <summary>
        /// Chains to the parameterless constructor, so the Accept header is set before BaseAddress.
        /// </summary>
        public WebApiHttpClient(Uri baseAddress) : this()
        {
            BaseAddress = baseAddress;
        }

        public WebApiHttpClient()
        {
            // Clearing first leaves application/json as the only default Accept value.
            DefaultRequestHeaders.Accept.Clear();
            DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }
        #endregion

        #region Methods
        public async new Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            HttpResponseMessage responseMessage = null;

            responseMessage = await base.GetAsync(requestUri);

            // The setting is read per call, so tracing can be switched while the app runs.
            if (Settings.IsAPITracingEnabled)
            {
                LogRequest(requestUri, responseMessage);
            }

            return responseMessage;
        }

        public async new Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            var responseMessage = await base.SendAsync(request);

            if (Settings.IsAPITracingEnabled)
            {
                // Reads the body only when tracing is on, so untraced sends skip the extra read.
                var content = await GetContentFromRequest(request);
                LogRequest(request, responseMessage, content);
            }

            return responseMessage;
        }

        private void LogRequest(string requestUri, HttpResponseMessage response)
        {
            var result = $"[APITracing] {Environment.NewLine}{Environment.NewLine}" +
                            $"1. Request: {requestUri} " +
                            $"{Environment.NewLine}{Environment.NewLine}3. Response: {response.StatusCode} - {response.ToString()}";
            DependencyService.Get<IEventLogger>().Info(result, nameof(LogRequest));
        }

        private void LogRequest(HttpRequestMessage request, HttpResponseMessage response, string content)
        {
            var result = $"[APITracing] {Environment.NewLine}{Environment.NewLine}" +
                $"1. Request: {request.RequestUri.OriginalString} {Environment.NewLine}{Environment.NewLine}" +
                $"2. Content: {content} " +
                $"{Environment.NewLine}{Environment.NewLine}3. Response: {response.StatusCode} - {response.ToString()}";

            DependencyService.Get<IEventLogger>().Info(result, nameof(LogRequest));
        }

        /// <summary>
        /// Returns an empty string for requests without content, such as the GET messages from
        /// ExecuteGetRequestAsync. The body is decoded as UTF-8, the same encoding
        /// InsertEntityAsync uses for its StringContent.
        /// </summary>
        private async Task<string> GetContentFromRequest(HttpRequestMessage httpRequest)
        {
            var result = string.Empty;

            if (httpRequest.Content != null)
            {
                using (Stream stream = await httpRequest.Content.ReadAsStreamAsync())
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                }
            }

            return result;
        }
        #endregion
    }
}
