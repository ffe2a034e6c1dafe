/*
 * Checks that the web data-access classes build and read HTTP requests correctly, using a local
 * HttpListener in place of the server. The constructor picks a free loopback port, points the
 * static TokenBinding.Url at it, and starts a background loop. That loop records each request's
 * path, query and headers in m_Requests, then lets m_Respond write the reply. Each test sets
 * m_Respond, calls a WebDAL, and asserts on the returned OperationResult and on the first recorded
 * request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Web.Chat;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.DAL.Web.Shipment;
using EvlaTec.Core.DAL.Web.WebApi;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.WebApi;
using Xamarin.Forms;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, which keeps the static Url,
    /// Settings.UserId and the changed CultureInfo from clashing between tests.
    /// </summary>
    [Collection(TestPlatform.Name)]
    public class WebDALTests : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        /// <summary>
        /// Filled by the listener loop and only peeked by the tests, so assertions look at the
        /// first request a test made.
        /// </summary>
        private readonly ConcurrentQueue<(string Path, string Query, NameValueCollection Headers)> m_Requests = new ConcurrentQueue<(string, string, NameValueCollection)>();
        /// <summary>
        /// The loop calls this without a null check, so each test must set it before making a
        /// request.
        /// </summary>
        private Action<HttpListenerContext> m_Respond;

        public WebDALTests()
        {
            TestPlatform.Init();
            DependencyService.Register<ITokenBinding, TokenBinding>();
            Settings.UserId = "4917012345";

            // Binding port 0 makes the OS choose a free port; the TcpListener is stopped again so
            // HttpListener can take that port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            TokenBinding.Url = new Uri($"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/");
            port.Stop();
            m_Listener.Prefixes.Add(TokenBinding.Url.ToString());
            m_Listener.Start();
            Task.Run(async () =>
            {
                while (m_Listener.IsListening)
                {
                    var context = await m_Listener.GetContextAsync();
                    m_Requests.Enqueue((context.Request.Url.AbsolutePath, context.Request.Url.Query, context.Request.Headers));
                    // The response is sent when Close runs after the delegate, so handlers only
                    // write status, headers and body.
                    m_Respond(context);
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Closing the listener makes IsListening false, which ends the loop's while condition.
        /// </summary>
        public void Dispose() => m_Listener.Close();

        /// <summary>
        /// The body is encoded as UTF-8; an empty body writes zero bytes, giving the status-only
        /// replies used for 401.
        /// </summary>
        private static void Write(HttpListenerContext context, int status, string body, string contentType = "application/json")
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public async Task ReadsSendTheLoginHeadersAndTreat401AndNonJsonAsUnauthorized()
        {
            // History gets JSON, chat overview gets 401, and every other path gets a 200 HTML
            // login page; the test expects both the 401 and the HTML reply to count as
            // Unauthorized and to call OnUnauthorized once each.
            m_Respond = context =>
            {
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/api/TrackAndTrace/GetShipmentHistory": Write(context, 200, "{\"Shipments\":[{\"TourNr\":5}]}"); break;
                    case "/api/Chat/GetChatOverview": Write(context, 401, ""); break;
                    default: Write(context, 200, "<html><head></head><body>Login</body></html>", "text/html"); break;
                }
            };
            int unauthorized = 0;

            var history = await new ShipmentHistoryWebDAL().ReadAsync(1);
            Assert.True(history.Success);
            Assert.Equal(5, Assert.Single(history.Result.Shipments).TourNo);
            Assert.True(m_Requests.TryPeek(out var request));
            // The expected header is "Token " plus Base64 of "4917012345:tok", built from
            // Settings.UserId and the token from TokenBinding.
            Assert.Equal("Token " + Convert.ToBase64String(Encoding.UTF8.GetBytes("4917012345:tok")), request.Headers["Authorization"]);
            Assert.Equal("de", request.Headers["Accept-Language"]);

            var partners = await new ChatPartnerWebDAL { OnUnauthorized = () => unauthorized++ }.ReadAsync(1);
            Assert.False(partners.Success);
            Assert.Equal(OperationResultRaport.Unauthorized, partners.ResultRaport);
            Assert.Equal(1, unauthorized);

            var overviews = await new ShipmentOverviewWebDAL { OnUnauthorized = () => unauthorized++ }.ReadAsync(4711, 1, 1);
            Assert.False(overviews.Success);
            Assert.Equal(OperationResultRaport.Unauthorized, overviews.ResultRaport);
            Assert.Equal(2, unauthorized);
        }

        [Fact]
        public async Task LoginReadsTheTokenFromResponseHeadersAndTheSettingsFromTheBody()
        {
            // The token, expiry and user name come in response headers, while the settings come in
            // the JSON body.
            m_Respond = context =>
            {
                context.Response.Headers.Add("Token", "t-1");
                context.Response.Headers.Add("TokenExpiry", "2030-01-02T03:04:05");
                context.Response.Headers.Add("UserName", "Max");
                Write(context, 200, "{\"ApiSynchronisationIntervall\":0,\"StatusExTemplates\":{\"3_7\":\"<Entry/>\"},\"PartialTemplates\":{\"Footer\":\"<Label/>\"}}");
            };

            var login = await new WebApiWebDAL().ReadAsync(TokenBinding.Url, "4917012345");

            Assert.True(login.Success);
            Assert.Equal("t-1", login.Result.EvlaTecWebApiTokenEntity.Token);
            Assert.Equal(new DateTimeOffset(2030, 1, 2, 3, 4, 5, TimeSpan.Zero), login.Result.EvlaTecWebApiTokenEntity.ExpirationDate);
            Assert.Equal("Max", login.Result.UserName);
            // The body sends 0, yet the result is expected to be 15.
            Assert.Equal(15, login.Result.AppSpedWebApiSettingsEntity.ApiSynchronisationIntervall);
            var template = Assert.Single(login.Result.AppSpedWebApiSettingsEntity.ExternalTableTemplates);
            // The key "3_7" is expected to give WorkflowId 3 and StatusId 7, so the first part is
            // the workflow.
            Assert.Equal((7, 3), (template.StatusId, template.WorkflowId));
            Assert.Equal("Footer", Assert.Single(login.Result.AppSpedWebApiSettingsEntity.NamedTemplates).Name);
            Assert.True(m_Requests.TryPeek(out var request));
            Assert.Equal("/api/Authentication/Login", request.Path);
            // The query's value is stripped of its prefix, URL-unescaped and Base64-decoded, and
            // must start with the user id and a colon.
            Assert.StartsWith("4917012345:", Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(request.Query.Substring("?AuthenticationId=".Length)))));

            // A 401 on login is expected to report WebApiResponseWrongUserLogin rather than
            // Unauthorized.
            m_Respond = context => Write(context, 401, "");
            login = await new WebApiWebDAL().ReadAsync(TokenBinding.Url, "4917012345");
            Assert.False(login.Success);
            Assert.Equal(OperationResultRaport.WebApiResponseWrongUserLogin, login.ResultRaport);
        }

        [Fact]
        public async Task OverviewsByLocationSendTheCoordinatesWithADotUnderTheGermanCulture()
        {
            m_Respond = context => Write(context, 200, "[]");
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so this checks that the query still uses 52.52
            // and 13.405; finally restores the culture even if the call fails.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var overviews = await new ShipmentOverviewWebDAL().ReadAsync(new LocationCoordinatesEntity { Latitude = 52.52, Longitude = 13.405 }, 1);
                Assert.True(overviews.Success);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            Assert.True(m_Requests.TryPeek(out var request));
            Assert.Equal("?Latitude=52.52&Longitude=13.405", request.Query);
        }

        /// <summary>
        /// Registered with DependencyService in the constructor, it returns success for any id,
        /// with the listener Url and the token "tok" valid for one hour.
        /// </summary>
        public class TokenBinding : ITokenBinding
        {
            public static Uri Url;

            public Task<OperationResult<WebApiEntity>> BindValidTokenAsync(int webApiEntityId)
            {
                return Task.FromResult(new OperationResult<WebApiEntity>
                {
                    Success = true,
                    Result = new WebApiEntity { URL = Url, EvlaTecWebApiTokenEntity = new WebApiTokenEntity("tok", DateTimeOffset.UtcNow.AddHours(1)) }
                });
            }
        }
    }
}
