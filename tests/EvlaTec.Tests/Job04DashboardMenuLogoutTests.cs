/*
 * Drives the app through a scripted phone session against the stub server. It opens the Pending
 * tile, returns to the dashboard, uses the menu to reach History and Settings, and logs out. It
 * then checks that the logged-out state carries into a later phone run, and that a fresh login
 * still records events.
 */
using System.Linq;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>Issue 11: dashboard tiles, the menu, and logout back to first start.</summary>
    public class Job04DashboardMenuLogoutTests
    {
        [Fact]
        public void TileAndMenuEntryOpenTheirPagesAndLogoutReturnsToFirstStart()
        {
            using (var session = new PhoneSession().StartServer())
            {
                var output = session.Phone(PhoneSession.Login);
                // Commands run in order, and each "screen" dump is checked below by its position:
                // 1 after Pending, 2 back on the dashboard, 3 with the menu open, 4 on History,
                // and 5 after the confirmed logout.
                output = session.Phone("tap Pending", "wait 2", "screen", "back", "screen", "tap ic_menu.png", "screen",
                    "tap History", "screen", "tap ic_menu.png", "tap Settings", "tap General settings", "tap Logout", "tap Confirm", "wait 2", "screen");

                Assert.Contains("1003", Job01FirstStartTests.Step(output, "screen", 1));
                // The dashboard counter label reads "1" after returning from the pending list.
                Assert.Contains("\"1\" #lblCount", Job01FirstStartTests.Step(output, "screen", 2));
                var menu = Job01FirstStartTests.Step(output, "screen", 3);
                Assert.Contains("Popup MenuPageView", menu);
                Assert.Contains("Max Mustermann", menu);
                Assert.Contains("Legal notice", menu);
                // The second "tap ic_menu.png" carries no screen dump, so the next dump checked is
                // the one after logout.
                Assert.Contains("TourHistoryPageView", Job01FirstStartTests.Step(output, "screen", 4));
                Assert.Contains("LanguagePageView", Job01FirstStartTests.Step(output, "screen", 5));

                // Tracing stays on: after the next login the connection test's request is logged again.
                var again = session.Phone(new[] { "screen" }.Concat(PhoneSession.Login).Concat(new[] { "tap ic_menu.png", "tap Settings", "tap ic_wifi.png", "wait 2", "tap OK", "tap ic_menu.png", "tap Events", "screen" }).ToArray());
                Assert.Contains("LanguagePageView", Job01FirstStartTests.Step(again, "screen", 1));
                // A creation-date label on the Events page means at least one event row exists,
                // here the traced connection-test request.
                Assert.Contains("#lblCreationDate", Job01FirstStartTests.Step(again, "screen", 2));
            }
        }
    }
}
