/*
 * Checks pending tours and shipment history. A phone test accepts a pending tour onto the
 * overview, lists and refreshes history, then stops the server to confirm that history and details
 * still open from the cache. Two smaller tests check that a pending tour shows its entity's date.
 * They also check that the pending list changes only on the main looper, which a DispatchProxy of
 * TestPlatform.LooperPlatformServices provides while a saved platform is restored afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Factories;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>Issue 14: accept a pending tour onto the overview; the history lists the back end's past shipments, offline from the cache.</summary>
    public class Job14PendingHistoryTests
    {
        [Fact]
        public void AcceptedPendingTourIsLoadedAndHistoryListsPastShipments()
        {
            using (var session = new PhoneSession().StartServer())
            {
                // Accepting tour 1003 returns to the overview. History is opened from the menu,
                // refreshed with "pull", and a row's Details is opened.
                var output = session.Phone(PhoneSession.Login.Concat(new[] { "tap Pending tours", "wait 3", "screen", "tap 1003", "tap Confirm", "wait 3", "screen", "back",
                    "tap ic_menu.png", "tap History", "wait 3", "screen", "pull", "wait 3", "tap Details", "screen" }).ToArray());

                // The first dump is the pending list, which shows the tour's route.
                Assert.Contains("DE-Hamburg - DE-Hanover", Job01FirstStartTests.Step(output, "screen", 1));
                var overview = Job01FirstStartTests.Step(output, "screen", 2);
                Assert.Contains("Entry \"1003\"", overview);
                Assert.Contains("Zeta Hafen GmbH", overview);
                var history = Job01FirstStartTests.Step(output, "screen", 3);
                Assert.Contains("1690001 / REF-69001 / LS-69001", history);
                Assert.Contains("1690002 / REF-69002", history);
                // The pull-to-refresh is checked against the whole output, not a single dump.
                Assert.Contains("pulled ListView to refresh", output);
                Assert.Contains("DetailsPageView", Job01FirstStartTests.Step(output, "screen", 4));

                // With the server stopped, the same session must serve history and details from
                // the cache.
                session.StopServer();
                output = session.Phone("tap History", "wait 3", "screen", "tap Details", "screen");
                Assert.Contains("1690002 / REF-69002", Job01FirstStartTests.Step(output, "screen", 1));
                // The offline notice appears on the same history dump as the cached rows.
                Assert.Contains("The application is offline", Job01FirstStartTests.Step(output, "screen", 1));
                Assert.Contains("DetailsPageView", Job01FirstStartTests.Step(output, "screen", 2));
            }
        }

        [Fact]
        public void PendingTourShowsTheDateItWasCachedOn()
        {
            var cachedOn = new DateTime(2026, 12, 1, 8, 30, 0);

            // The second constructor argument is null here; only the entity's fields are read in
            // this test.
            var tour = new PendingTourViewModel(new PendingTourEntity { TourNo = 1003, Date = cachedOn }, null);

            // CreationTime is the entity's Date, unchanged.
            Assert.Equal(cachedOn, tour.CreationTime);
        }
    }

    /// <summary>Issue 14 through the pending tours view model.</summary>
    [Collection(TestPlatform.Name)]
    public class Job14PendingViewModelTests
    {
        [Fact]
        public async Task PendingListIsChangedOnTheMainThread()
        {
            // Initialising the platform before swapping services lets the saved value in the
            // finally block be the initialised one.
            TestPlatform.Init();
            var platform = Device.PlatformServices;
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, TestPlatform.LooperPlatformServices>();
            try
            {
                new ClientAssemblyInitializer().Initialize();
                var accessor = DependencyService.Get<ServiceAccessor>();
                accessor.Initialize();
                var pending = (PendingPageViewModel)new PageViewModelFactory().Create(NavigationAction.Pending, accessor);
                var onMainThread = new ConcurrentQueue<bool>();
                pending.PendingRoutes.CollectionChanged += (s, e) => onMainThread.Enqueue(Android.OS.Looper.MainLooper.IsCurrentThread);

                // Navigation is triggered on the main looper, as a tap would be.
                Android.OS.Looper.MainLooper.Invoke(() => pending.OnNavigatedFrom(NavigationAction.Main, null, false));
                // Polls every 50 ms for at most 200 rounds (about 10 s), until at least one change
                // was recorded and the page is no longer busy.
                for (int i = 0; i < 200 && (onMainThread.IsEmpty || pending.IsBusy); i++)
                    await Task.Delay(50);

                // Non-empty first: Assert.All would pass on an empty queue.
                Assert.NotEmpty(onMainThread);
                Assert.All(onMainThread, Assert.True);
            }
            finally
            {
                Device.PlatformServices = platform;
            }
        }
    }
}
