/*
 * Starts the app's BLL and service objects through DependencyService against a back end on a
 * loopback HttpListener. The listener logs every request as "METHOD path" and answers a few paths
 * with fixed bodies. InitializeAsync registers the listener's URL as the standard web API for
 * User, brings connectivity online and then empties the request log, so each test sees only its
 * own traffic. Tests steer the back end through m_FailingPath (answer 500), m_SlowPath (wait 100
 * ms) and m_Answering (hold every answer), and switch the network with SetOnlineAsync. The test
 * collection keeps these tests from running in parallel with the other classes that share the
 * platform's static state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using EvlaTec.Core.BLL;
using EvlaTec.Core.BLL.Chat;
using EvlaTec.Core.BLL.Core.Extensions;
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.BLL.Station;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Chat;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Geolocation;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.DAL.Database.Station;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Database.DAL.Firebase;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.Entities.Firebase;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.Station;
using EvlaTec.Core.Models.FCM;
using EvlaTec.Core.Services;
using EvlaTec.Core.Services.Firebase;
using EvlaTec.Core.Services.Handlers;
using EvlaTec.Droid.Services;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>
    /// BLL and services started as the app starts them, against a back end on a local HttpListener.
    /// </summary>
    [Collection(TestPlatform.Name)]
    public class BllServicesTests : IAsyncLifetime
    {
        /// <summary>
        /// User id used to register the web API and as the receiver of a pushed chat message.
        /// </summary>
        private const string User = "4917000001";

        private readonly HttpListener m_Listener = new HttpListener();
        /// <summary>
        /// Filled before Respond waits on m_Answering, so a test can see a request whose answer is
        /// still being held.
        /// </summary>
        private readonly ConcurrentQueue<string> m_Requests = new ConcurrentQueue<string>();
        private Uri m_Url;
        /// <summary>
        /// Not reset between logins; the setup makes one login, so the token test expects 1 plus
        /// its renewals.
        /// </summary>
        private int m_Logins;
        /// <summary>
        /// A request to this path gets status 500, but any canned body for the path is still
        /// written.
        /// </summary>
        private string m_FailingPath;
        /// <summary>
        /// Starts set; Reset makes Respond block after logging, which holds every answer until Set
        /// is called.
        /// </summary>
        private readonly ManualResetEventSlim m_Answering = new ManualResetEventSlim(true);
        private string m_SlowPath;
        private WebApiBLL m_WebApiBll;

        public async Task InitializeAsync()
        {
            TestPlatform.Init();
            // Other test classes put a fake token binding in its place.
            DependencyService.Register<ITokenBinding, WebApiTokenBinding>();

            // Binding to port 0 lets the OS pick a free port. The port is read, released, and then
            // claimed by the HttpListener prefix.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            m_Url = new Uri($"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/");
            port.Stop();
            m_Listener.Prefixes.Add(m_Url.ToString());
            m_Listener.Start();
            // The loop calls Respond inline, so requests are answered one at a time, and a held or
            // slow answer delays every later one.
            _ = Task.Run(async () =>
            {
                while (m_Listener.IsListening)
                {
                    var context = await m_Listener.GetContextAsync();
                    Respond(context);
                }
            });

            // CrossConnectivity.Current is static and outlives a test, so the state is forced back
            // to online before the web API is added and checked.
            if (!CrossConnectivity.Current.IsConnected)
                CrossConnectivity.Current.SetConnected(true);
            m_WebApiBll = DependencyService.Get<WebApiBLL>();
            m_WebApiBll.ClearDatacache();
            // Registering the web API reaches the listener (at least the login), and
            // m_Requests.Clear below drops that traffic.
            Assert.True((await m_WebApiBll.TryAddStandardWebApiAsync(m_Url, User)).Success);
            await DependencyService.Get<IWebApiConnectivity>().InitAsync();
            // Clears the log after setup, so Posts() and request counts in a test include only
            // requests the test caused.
            m_Requests.Clear();
        }

        public Task DisposeAsync()
        {
            // Leaves the shared connectivity online for the next test. Closing the listener stops
            // the accept loop.
            if (!CrossConnectivity.Current.IsConnected)
                CrossConnectivity.Current.SetConnected(true);
            m_Listener.Close();
            return Task.CompletedTask;
        }

        private void Respond(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            m_Requests.Enqueue(context.Request.HttpMethod + " " + path);
            // Every request blocks here while m_Answering is reset. The slow-path delay only
            // starts after release.
            m_Answering.Wait();
            if (path == m_SlowPath)
                Thread.Sleep(100);
            string body = "";
            switch (path)
            {
                case "/api/Authentication/Login":
                    // Each login hands out a new token, "tok1", "tok2" and so on, so a test can
                    // tell which login produced the stored token. The expiry is one hour ahead, in
                    // round-trip "o" format.
                    context.Response.Headers.Add("Token", "tok" + Interlocked.Increment(ref m_Logins));
                    context.Response.Headers.Add("TokenExpiry", DateTime.UtcNow.AddHours(1).ToString("o"));
                    context.Response.Headers.Add("UserName", "Driver");
                    body = "{}";
                    break;
                case "/api/Authentication/Validate": body = "\"User id is valid.\""; break;
                // Two orders of tour 4711 with internal numbers 1 and 2, which
                // TourComesFromTheServer… expects back both online and from the cache.
                case "/api/TrackAndTrace/GetStatusOverview": body = "[{\"TourNr\":4711,\"AufNr\":11,\"AufIntNr\":1},{\"TourNr\":4711,\"AufNr\":12,\"AufIntNr\":2}]"; break;
                // The returned 42 comes back as WebSpedChatMessageId of the sent chat message in
                // the queue test.
                case "/api/Chat/SendMessage": body = "42"; break;
            }
            // Paths not listed above get an empty body with 200, unless they are the failing path.
            context.Response.StatusCode = path == m_FailingPath ? 500 : 200;
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Polls every 50 ms, at most 200 times (about 10 s), and returns without error on timeout.
        /// A failing wait shows up as a failed assertion after it.
        /// </summary>
        private static async Task WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
        }

        /// <summary>
        /// Waits until the connectivity service has reacted, because reachability follows the
        /// switch asynchronously.
        /// </summary>
        private static async Task SetOnlineAsync(bool online)
        {
            CrossConnectivity.Current.SetConnected(online);
            await WaitUntil(() => DependencyService.Get<IWebApiConnectivity>().IsWebServiceReachable == online);
        }

        /// <summary>
        /// Keeps POST requests in arrival order and cuts the 5-character "POST " prefix, leaving
        /// only the paths.
        /// </summary>
        private List<string> Posts() => m_Requests.Where(r => r.StartsWith("POST ")).Select(r => r.Substring(5)).ToList();

        private static ShipmentStatusEntity NewStatus() => new ShipmentStatusEntity
        {
            OrderInternalNo = 1, OrderNo = 11, TourNo = 4711, OrderStatusId = 3, Text = "Zugestellt", Receipt = "Driver",
            StatusDate = DateTime.Today, StatusTime = DateTime.Now, GeoPosDate = DateTime.Now
        };

        /// <summary>
        /// With 1 minute left, the token is renewed once: m_Logins goes from 1 to 2 and the stored
        /// token becomes "tok2". With 3 minutes left, no login is made and "tok1" stays.
        /// </summary>
        [Theory]
        [InlineData(1, 1)]
        [InlineData(3, 0)]
        public async Task TokenIsRenewedOnceWhenLessThanTwoMinutesAreLeft(int minutesLeft, int logins)
        {
            var webApi = m_WebApiBll.CurrentWebApi;
            webApi.EvlaTecWebApiTokenEntity.ExpirationDate = DateTimeOffset.UtcNow.AddMinutes(minutesLeft);
            // Stores the shortened expiry so the token binding reads it.
            m_WebApiBll.AddOrUpdateWebApi(webApi);
            var binding = DependencyService.Get<ITokenBinding>();

            // Three concurrent binds must share one renewal; a second login would make m_Logins
            // exceed 1 + logins.
            var results = await Task.WhenAll(Enumerable.Range(0, 3).Select(_ => binding.BindValidTokenAsync(webApi.EvlaTecId)));

            Assert.All(results, r => Assert.True(r.Success));
            Assert.Equal(1 + logins, m_Logins);
            Assert.Equal("tok" + m_Logins, m_WebApiBll.CurrentWebApi.EvlaTecWebApiTokenEntity.Token);
        }

        [Fact]
        public async Task QueuedDataIsUploadedInOrderWhenInternetReturnsAndOnlyAcceptedRowsAreDeleted()
        {
            // Only the truck-and-trailer upload is refused, so its row is the only one expected to
            // survive the sync.
            m_FailingPath = "/api/TrackAndTrace/SaveTruckAndTrailer";
            var sync = DependencyService.Get<CacheSynchronizationService>();
            var partner = new ChatPartnerEntity { SenderId = "dispo" };
            partner.BindToWebApi();
            // The partner is stored and bound to the web API before going offline, so the chat
            // message can be queued for it.
            new ChatPartnerDatabaseDAL().Create(partner);
            await SetOnlineAsync(false);

            DependencyService.Get<LocationCoordinatesBLL>().Insert(new LocationCoordinatesEntity { Date = DateTime.Now, Latitude = 52.5, Longitude = 13.4, TourNo = 4711 });
            await DependencyService.Get<ShipmentStatusBLL>().InsertAsync(NewStatus());
            DependencyService.Get<FirebaseDataBLL>().Insert(new FirebaseTokenEntity("fcm-token"));
            DependencyService.Get<ChatMessagesBLL>().SendMessage(ChatMessageEntity.CreateAppSpedMessage(partner, "Bin da", User));
            DependencyService.Get<ShipmentTruckAndTrailerBLL>().Insert(new ShipmentTruckAndTrailerEntity { TourId = 5, LorryLicensePlate = "B-AB 123" });
            // While offline, all five inserts only queue rows; nothing reaches the back end.
            Assert.Empty(Posts());

            await SetOnlineAsync(true);
            // Going online starts a sync on its own; the test only waits until the five uploads
            // have arrived.
            await WaitUntil(() => Posts().Count >= 5);

            Assert.Equal(new[] { "/api/InputMessage/SaveInputMessage", "/api/TrackAndTrace/SaveOrderStatus", "/api/Authentication/UpdateMessagingKey", "/api/Chat/SendMessage", "/api/TrackAndTrace/SaveTruckAndTrailer" }, Posts());
            // Accepted uploads delete their queued rows.
            Assert.Empty(new ShipmentStatusDatabaseDAL().ReadAll());
            Assert.Empty(new FirebaseDatabaseDAL().ReadAll());
            // The sent chat message is kept, not deleted, and now carries the id 42 answered by
            // SendMessage.
            Assert.Equal(42, Assert.Single(new ChatMessageDatabaseDAL().ReadAll()).WebSpedChatMessageId);
            // The plates row refused with 500 stays queued.
            Assert.Single(new WebApiBoundedDatabaseDAL<ShipmentTruckAndTrailerEntity>().ReadAll());

            // The next run sends only what is left: the refused plates, not the position kept as the latest one.
            await sync.SynchronizeAsync();
            Assert.Equal("/api/TrackAndTrace/SaveTruckAndTrailer", Posts().Last());
            // SaveInputMessage was posted once in total, so the second run did not send the
            // position again.
            Assert.Single(Posts(), "/api/InputMessage/SaveInputMessage");
        }

        [Fact]
        public async Task NoSyncRunFollowsTheForegroundServiceDestroyedDuringARun()
        {
            // Settings.SynchronizationInterval is static, so it is saved here and restored in
            // finally.
            var interval = Settings.SynchronizationInterval;
            m_FailingPath = "/api/InputMessage/SaveInputMessage";
            DependencyService.Get<LocationCoordinatesBLL>().Insert(new LocationCoordinatesEntity { Date = DateTime.Now, Latitude = 52.5, Longitude = 13.4, TourNo = 4711 });
            // Waits until the position is stored, so the sync run below has it to send.
            await WaitUntil(() => new LocationCoordinatesDatabaseDAL().ReadAll().Count == 1);

            // The service as OnCreate and OnStartCommand leave it; each next run is posted at once.
            var service = new AndroidForegroundService();
            // Writes private instance fields by name. If a field is renamed, GetField returns null
            // and the call throws.
            void Set(string field, object value) => typeof(AndroidForegroundService).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, value);
            Set("m_CacheSynchronizationService", new CacheSynchronizationService());
            Set("m_CacheSynchronizationHandler", new Handler(Looper.MainLooper));
            Set("m_IsStarted", true);
            Settings.SynchronizationInterval = TimeSpan.Zero;
            try
            {
                // Holds all answers, so the run started next stays in progress while the service
                // is destroyed.
                m_Answering.Reset();
                Looper.MainLooper.Invoke(() => typeof(AndroidForegroundService).GetMethod("SynchronizationAction", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null));
                // Two POSTs are logged but unanswered: the run is mid-way when OnDestroy is
                // invoked.
                await WaitUntil(() => Posts().Count == 2);
                Looper.MainLooper.Invoke(service.OnDestroy);
                m_Answering.Set();
                // With a zero interval, a follow-up run would be posted at once. One second gives
                // it time to show up as a third POST.
                await Task.Delay(1000);

                // The refused position stays queued, so any later run would send it again.
                Assert.Equal(2, Posts().Count);
            }
            finally
            {
                Settings.SynchronizationInterval = interval;
                // Releases the listener even after a failure, so later tests are not blocked in
                // Respond.
                m_Answering.Set();
            }
        }

        [Fact]
        public async Task ServerFoundUnreachableWhileOnlineIsCheckedAgainOnTheNextConnectivityChange()
        {
            await SetOnlineAsync(false);
            m_FailingPath = "/api/Authentication/Validate";
            // Connects without waiting for reachability, because the failing Validate check is
            // expected to leave it false.
            CrossConnectivity.Current.SetConnected(true);
            await WaitUntil(() => m_Requests.Contains("GET " + m_FailingPath));
            // Gives the reachability check time to finish after its request was seen.
            await Task.Delay(500);
            Assert.False(DependencyService.Get<IWebApiConnectivity>().IsWebServiceReachable);

            m_FailingPath = null;
            // SetConnected(true) is raised again while already connected; the new check succeeds,
            // and SetOnlineAsync waits for reachability to become true.
            await SetOnlineAsync(true);
            Assert.True(DependencyService.Get<IWebApiConnectivity>().IsWebServiceReachable);
        }

        [Fact]
        public async Task ListeningStartsWithTheSettingsOfAWebApiChangedWhileNoTourWasCached()
        {
            var arrived = new List<double>();
            EventHandler<LocationCoordinatesEntity> onArrived = (s, e) => arrived.Add(e.Latitude);
            var geolocation = DependencyService.Get<GeolocationListenerService>();
            var handler = new GeolocationListenerServiceHandler();
            // The position is set before the handler starts, so the listener's first reading is
            // 48.1371.
            CrossGeolocator.Current.SetPosition(48.1371, 11.5754);
            await handler.StartAsync();
            try
            {
                var webApi = m_WebApiBll.GetWebApiEntities().Single();
                webApi.AppSpedWebApiSettingsEntity.MinimumDistance = 5000;
                // The minimum distance is changed before any tour is cached. The test expects
                // listening to start with this new value.
                m_WebApiBll.AddOrUpdateWebApi(webApi);
                geolocation.LocationArrived += onArrived;

                // Loading tour 4711 caches it, and the wait below expects listening to begin after
                // that.
                await DependencyService.Get<ShipmentBLL>().GetShipmentOverviewsByRouteIdAsync(4711);
                await WaitUntil(() => CrossGeolocator.Current.IsListening && arrived.Count == 1);
                CrossGeolocator.Current.SetPosition(48.1471, 11.5754);
                // Each 0.01° of latitude is about 1.11 km, so 48.1571 lies about 2.2 km from
                // 48.1371. That is under 5000 m, and it is absent from the expected list.
                CrossGeolocator.Current.SetPosition(48.1571, 11.5754);

                // The listener's first position is passed on; the next, about 1.1 km on, is less
                // than the new minimum distance of 5000 m.
                Assert.Equal(new[] { 48.1371, 48.1471 }, arrived);
            }
            finally
            {
                // The services come from DependencyService and outlive the test, so the handler
                // and subscription are removed.
                geolocation.LocationArrived -= onArrived;
                handler.Dispose();
            }
        }

        [Fact]
        public void EachPushMessageTypeRaisesItsEvent()
        {
            var service = DependencyService.Get<FirebaseNotificationsService>();
            var raised = new List<object>();
            service.WebSpedChatMessageArrived += (s, e) => raised.Add(e);
            service.AppSpedChatMessageReaden += (s, e) => raised.Add(e.IsRead);
            service.WebSpedRouteNotificationArrived += (s, e) => raised.Add(e);
            service.Start();

            // Payload values are JSON-encoded strings, and MessageText is also URL-encoded. The
            // assertions below expect the decoded "Neue Tour" and numeric 7.
            CrossFirebasePushNotification.Current.Deliver(new Dictionary<string, object> { ["MessageType"] = "\"Received_Message_was_Added_to_Eventlog\"", ["WebSpedChatMessageId"] = "7", ["SentOn"] = "\"2026-12-13T10:00:00\"", ["SenderId"] = "\"dispo\"", ["ReceiverId"] = "\"" + User + "\"", ["MessageText"] = WebUtility.UrlEncode("\"Neue Tour\""), ["IsRead"] = "false" });
            CrossFirebasePushNotification.Current.Deliver(new Dictionary<string, object> { ["MessageType"] = "\"User_Sent_New_Message\"", ["WebSpedChatMessageId"] = "42", ["SentOn"] = "\"2026-12-13T10:01:00\"", ["ReceiverId"] = "\"dispo\"", ["IsRead"] = "true" });
            CrossFirebasePushNotification.Current.Deliver(new Dictionary<string, object> { ["MessageType"] = "\"Tour_was_updated\"", ["TourId"] = "5", ["TourNo"] = "4711", ["SentOn"] = "\"2026-12-13T10:02:00\"" });

            // Three deliveries of three different MessageType values raise exactly one event each.
            Assert.Equal(3, raised.Count);
            var chat = Assert.IsType<ChatMessageFcmPushNotification>(raised[0]);
            Assert.Equal(("dispo", "Neue Tour", 7), (chat.SenderId, chat.MessageText, chat.WebSpedChatMessageId));
            // The second message's IsRead of "true" arrives as the boolean true.
            Assert.Equal(true, raised[1]);
            Assert.Equal(4711, Assert.IsType<RouteFcmPushNotification>(raised[2]).TourNo);
        }

        [Fact]
        public async Task TourComesFromTheServerOnlineAndFromTheCacheOffline()
        {
            var shipmentBll = DependencyService.Get<ShipmentBLL>();

            var online = await shipmentBll.GetShipmentOverviewsByRouteIdAsync(4711);
            await SetOnlineAsync(false);
            var offline = await shipmentBll.GetShipmentOverviewsByRouteIdAsync(4711);

            Assert.Equal(new int?[] { 1, 2 }, online.Result.Select(o => o.OrderInternalNo));
            // The cached copy is sorted first because only its contents, not its order, are
            // checked.
            Assert.Equal(new int?[] { 1, 2 }, offline.Result.Select(o => o.OrderInternalNo).OrderBy(o => o));
            // Only the online call reached the server; the offline call was served from the cache.
            Assert.Single(m_Requests, "GET /api/TrackAndTrace/GetStatusOverview");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task StatusIsSentWhenOnlineAndQueuedWhenOffline(bool online)
        {
            await SetOnlineAsync(online);

            await DependencyService.Get<ShipmentStatusBLL>().InsertAsync(new ShipmentOverviewEntity { TourNo = 4711, OrderNo = 11, OrderInternalNo = 1 }, NewStatus());

            // Online, the status is posted at once and nothing is queued. Offline, nothing is
            // posted and one row waits in the status table.
            Assert.Equal(online ? 1 : 0, Posts().Count(p => p == "/api/TrackAndTrace/SaveOrderStatus"));
            Assert.Equal(online ? 0 : 1, new ShipmentStatusDatabaseDAL().ReadAll().Count);
        }

        [Fact]
        public async Task DisposeStopsTheCachingOfManyOverviews()
        {
            // The back end answers every detail call slowly, with an error.
            m_SlowPath = m_FailingPath = "/api/TrackAndTrace/GetShipmentDetail";
            var shipmentBll = DependencyService.Get<ShipmentBLL>();
            // Ten overviews with distinct EvlaTecId and OrderInternalNo values, each needing its
            // own detail request.
            var overviews = Enumerable.Range(1, 10).Select(i => new ShipmentOverviewEntity { EvlaTecId = i, TourNo = 4711, OrderInternalNo = i }).ToList();

            shipmentBll.StartCaching(overviews);
            // Disposes only after the first slow detail request is logged, so caching is known to
            // be in progress.
            await WaitUntil(() => m_Requests.Contains("GET " + m_SlowPath));
            shipmentBll.Dispose();

            // Each detail answer takes at least 100 ms and the listener answers one at a time, so
            // a count below ten means Dispose stopped the remaining requests.
            Assert.True(m_Requests.Count(r => r == "GET " + m_SlowPath) < overviews.Count);
        }

        [Fact]
        public void StationsAndTheirShipmentsAreStoredUnderTheTourTypeAsked()
        {
            var container = new StationsContainerEntity
            {
                TourNo = 4712,
                TourId = 9,
                Stations = new List<StationEntity> { new StationEntity { StationsNo = 1, TransportSectionIds = new List<TransportSectionEntity> { new TransportSectionEntity { TransportSectionId = 1 } } } },
                Shipments = new List<ShipmentOverviewEntity> { new ShipmentOverviewEntity { TourNo = 4712, OrderNo = 11, OrderInternalNo = 1 } },
            };

            // The shipment was created without a TourType, so the Pending read back on it comes
            // from CreateStations.
            DependencyService.Get<StationBLL>().CreateStations(container, TourType.Pending);

            var station = Assert.Single(new StationDatabaseDAL().ReadByTourNo(4712, TourType.Pending));
            Assert.Equal(TourType.Pending, Assert.Single(station.Shipments).TourType);
        }
    }
}
