/*
 * Checks the tour overview end to end through the stub server, then through the view models
 * directly. The phone tests load tour 1001, confirm the licence-plate popup, open a shipment's
 * details, and scan a tour number. They also render server-supplied row templates, using seeds
 * rewritten into temporary files by SingleStationSeed. The view-model tests build pages through
 * PageViewModelFactory after ClientAssemblyInitializer and ServiceAccessor are initialised. They
 * check that a loaded tour's stations are added on the main looper, and that plates saved on the
 * details page are taken without a tour number.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using EvlaTec.Core.BLL;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Web.Core;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.DataClasses;
using EvlaTec.Factories;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Pages;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>Issue 12: load a tour, verify its licence plates, open a shipment's details; issue 22: scan a tour number.</summary>
    public class Job12OverviewTests
    {
        [Fact]
        public void LoadedTourShowsStationsPlatesAndShipmentDetails()
        {
            using (var session = new PhoneSession().StartServer())
            {
                session.Phone(PhoneSession.Login);
                // The first refresh opens the plate editor. Typing both plates and saving closes
                // it, and a second refresh shows the verified tour. Tapping a shipment number
                // opens its details.
                var output = session.Phone("tap Status", "type Entry 1001", "tap ic_refresh_button.png", "wait 2", "screen",
                    "type B-EV 1001 B-XY 11", "tap Save", "tap ic_refresh_button.png", "wait 2", "screen",
                    "tap 1700001", "screen", "tap Delivery information", "screen");

                var loaded = Job01FirstStartTests.Step(output, "screen", 1);
                Assert.Contains("Alpha Logistik GmbH", loaded);
                Assert.Contains("\"1700003\"", loaded);
                // While the plate editor popup is still open, the QR-code button is expected to be
                // absent from the dump.
                Assert.Contains("Popup LicensePlateEditorView", loaded);
                Assert.DoesNotContain("ic_qr_code.png", loaded);
                var verified = Job01FirstStartTests.Step(output, "screen", 2);
                Assert.Contains("\"B-XY 11\" #lblTruckLicensePlate", verified);
                Assert.DoesNotContain("Popup", verified);
                // The saved truck plate must also reach the back end, not only the screen.
                Assert.Contains("\"LorryLicensePlate\":\"B-XY 11\"", session.ServerState());

                var details = Job01FirstStartTests.Step(output, "screen", 3);
                Assert.Contains("DetailsPageView", details);
                Assert.Contains("Beta Handel AG", details);
                Assert.Contains("Button \"Call loading address\"", details);
                Assert.Contains("Packages total: 4", details);
                Assert.Contains("Beverages", details);
                Assert.Contains("Receiver open 8-16", Job01FirstStartTests.Step(output, "screen", 4));
            }
        }

        [Fact]
        public void SingleStationServerShowsShipmentsOnFirstLogin()
        {
            // SingleStationSeed switches the seed's stop mode from 1 to 0. With that seed the
            // overview rows show shipments right after the first login.
            using (var session = new PhoneSession().StartServer(SingleStationSeed()))
            {
                var output = session.Phone(PhoneSession.Login.Concat(new[] { "tap Status", "type Entry 1001", "tap ic_refresh_button.png", "wait 2", "screen" }).ToArray());

                var overview = Job01FirstStartTests.Step(output, "screen");
                Assert.Contains("Label \"1700001 / REF-70001 / LS-70001\"", overview);
                // The row label joins three identifiers with " / ", and each row carries a
                // "Details" label.
                Assert.Contains("Label \"Details\" #lblText", overview);
            }
        }

        [Fact]
        public void ScannedTourNumberLoadsItsShipmentsAndOtherScansLoadNothing()
        {
            using (var session = new PhoneSession().StartServer(SingleStationSeed()))
            {
                // Each scan reopens the scanner through the QR icon. "ABC" is not a number, and
                // "1002" is.
                var output = session.Phone(PhoneSession.Login.Concat(new[] { "tap Status", "tap ic_qr_code.png", "scan ABC", "wait 2", "screen",
                    "tap ic_qr_code.png", "scan 1002", "wait 3", "screen" }).ToArray());

                var notANumber = Job01FirstStartTests.Step(output, "screen", 1);
                // A non-numeric scan leaves the tour entry empty and loads no shipments.
                Assert.Contains("Entry \"\"", notANumber);
                Assert.DoesNotContain("REF-", notANumber);
                var scanned = Job01FirstStartTests.Step(output, "screen", 2);
                Assert.Contains("Entry \"1002\"", scanned);
                Assert.Contains("Label \"1700011 / REF-70011 / LS-70011\"", scanned);
            }
        }

        [Fact]
        public void ServerShipmentTemplateShowsOnEveryShipmentRow()
        {
            // The partial template binds IdentificationRow with StringFormat 'Row {0}'. For
            // example, row "1700001 / REF-70001 / LS-70001" renders as "Row 1700001 / REF-70001 /
            // LS-70001".
            using (var session = new PhoneSession().StartServer(SingleStationSeed("job12-shipment-template", "{ \"ShipmentView\": \"<Label Text=\\\"{Binding IdentificationRow, StringFormat='Row {0}'}\\\" />\" }")))
            {
                var output = session.Phone(PhoneSession.Login.Concat(new[] { "tap Status", "type Entry 1001", "tap ic_refresh_button.png", "wait 2", "screen" }).ToArray());

                var overview = Job01FirstStartTests.Step(output, "screen");
                // All three rows use the server template, not just the first.
                Assert.Contains("Label \"Row 1700001 / REF-70001 / LS-70001\"", overview);
                Assert.Contains("Label \"Row 1700002 / REF-70002 / LS-70002\"", overview);
                Assert.Contains("Label \"Row 1700003 / REF-70003 / LS-70003\"", overview);
            }
        }

        /// <summary>
        /// Writes a modified copy of the stub server's seed to a temp file named after the test and
        /// returns its path. The default partialTemplates "{}" leaves the templates empty.
        /// </summary>
        private static string SingleStationSeed(string name = "job12-single-station", string partialTemplates = "{}")
        {
            var seed = Path.Combine(Path.GetTempPath(), name + ".json");
            // The seed is found five directories above the test output folder. Each Replace
            // matches the literal text, spacing included, so the file is only changed where the
            // seed contains exactly that text.
            File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/WebApiServer/seed.json"))
                .Replace("\"ApiStopMode\": 1", "\"ApiStopMode\": 0").Replace("\"PartialTemplates\": {}", "\"PartialTemplates\": " + partialTemplates));
            return seed;
        }
    }

    /// <summary>Issue 12 through the overview and details view models.</summary>
    [Collection(TestPlatform.Name)]
    public class Job12OverviewViewModelTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the platform is initialised before each
        /// one.
        /// </summary>
        public Job12OverviewViewModelTests()
        {
            TestPlatform.Init();
        }

        [Fact]
        public async Task LoadedStationsAreAddedOnTheMainThread()
        {
            // The real platform services are saved here and restored in the finally block, so
            // other tests in the collection get them back.
            var platform = Device.PlatformServices;
            // DispatchProxy routes the platform service calls through
            // TestPlatform.LooperPlatformServices. That is what gives the test a main looper to
            // check threads against.
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, TestPlatform.LooperPlatformServices>();
            using (var session = new PhoneSession().StartServer())
            {
                try
                {
                    DependencyService.Register<ITokenBinding, WebApiTokenBinding>();
                    // Forces the connectivity plugin online before adding the web API, so the add
                    // and the init reach the stub server.
                    if (!CrossConnectivity.Current.IsConnected)
                        CrossConnectivity.Current.SetConnected(true);
                    var webApiBll = DependencyService.Get<WebApiBLL>();
                    // Cached data is cleared first, so the station count below comes from this
                    // server only.
                    webApiBll.ClearDatacache();
                    // Registers the stub server's URL with a phone number and requires the add to
                    // succeed before anything else runs.
                    Assert.True((await webApiBll.TryAddStandardWebApiAsync(new Uri(session.Url), "+491701234567")).Success);
                    await DependencyService.Get<IWebApiConnectivity>().InitAsync();
                    new ClientAssemblyInitializer().Initialize();
                    var accessor = DependencyService.Get<ServiceAccessor>();
                    accessor.Initialize();
                    var overview = (OverviewPageMultipleStationViewModel)new PageViewModelFactory().Create(NavigationAction.Overview, accessor);
                    var onMainThread = new ConcurrentQueue<bool>();
                    // Each collection change records whether it ran on the main looper's thread.
                    // The queue collects these from whatever thread raises them.
                    overview.Stations.CollectionChanged += (s, e) => onMainThread.Enqueue(Android.OS.Looper.MainLooper.IsCurrentThread);

                    // TourNo is set and LoadData started from the main looper, as the UI would do.
                    Android.OS.Looper.MainLooper.Invoke(() =>
                    {
                        overview.TourNo = 1001;
                        overview.LoadData();
                    });
                    // Polls every 50 ms, for at most 300 rounds (about 15 s), while caching is in
                    // progress.
                    for (int i = 0; i < 300 && overview.IsCachingInProgress; i++)
                        await Task.Delay(50);
                    // One more round trip through the main looper before counting, so any
                    // additions still queued there are applied first.
                    Android.OS.Looper.MainLooper.Invoke(() => { });

                    // Tour 1001 on the default seed yields three stations.
                    Assert.Equal(3, overview.Stations.Count);
                    Assert.All(onMainThread, Assert.True);
                }
                finally
                {
                    Device.PlatformServices = platform;
                }
            }
        }

        [Fact]
        public void PlatesSavedOnDetailsWithoutTourNumberAreTaken()
        {
            // Registers the sharing stub before ClientAssemblyInitializer runs, so the details
            // view model finds an IDataSharing.
            DependencyService.Register<IDataSharing, NoMapProvider>();
            new ClientAssemblyInitializer().Initialize();
            var accessor = DependencyService.Get<ServiceAccessor>();
            accessor.Initialize();
            var details = (DetailsPageViewModel)new PageViewModelFactory().Create(NavigationAction.Details, accessor);

            // Returning from the plate popup with IsSaved true must copy the truck plate, even
            // though no tour number was ever set.
            details.OnNavigatedFrom(NavigationAction.Popup, new LicensePlaterEditorParameter { TruckLicensePlate = "B-XY 11", TrailerLicensePlate = "B-EV 2001", IsSaved = true }, false);

            Assert.Equal("B-XY 11", details.TruckLicensePlate);
        }

        /// <summary>
        /// Stub for sharing and navigation. Every member returns false, as if no map app were
        /// installed.
        /// </summary>
        public class NoMapProvider : IDataSharing
        {
            public bool IsMapProviderInstalled() => false;
            public bool ShareLocation(string lattitude, string longitude, string label) => false;
            public bool OpenNavigation(string lattitude, string longitude) => false;
        }
    }
}
