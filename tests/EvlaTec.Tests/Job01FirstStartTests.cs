/*
 * Runs a first start on a fresh phone with the local server started: picking a language, logging
 * in, and answering the legal notice. The output of each command is checked with Step, and the
 * server state is checked after the session. A second Phone call in the same session checks that
 * the next start goes straight to the dashboard.
 */
using System.Linq;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>Issue 10: first start (language, login, legal notice) to the dashboard, and the second start.</summary>
    public class Job01FirstStartTests
    {
        // What the phone printed for the n-th (from 1) run of a command, up to the next command.
        internal static string Step(string output, string command, int n = 1)
        {
            // The output is split on the "\n> " prompt, so each part begins with its command. For
            // "x\n> screen\nA\n> tap OK\nB", Step(output, "screen") returns "screen\nA". When
            // there are fewer than n matches, it returns "".
            var parts = output.Split("\n> ").Where(p => p.StartsWith(command + "\n")).ToList();
            return parts.Count >= n ? parts[n - 1] : "";
        }

        [Fact]
        public void FirstStartLogsInToTheDashboardAndSecondStartGoesStraightThere()
        {
            using (var session = new PhoneSession().StartServer())
            {
                var first = session.Phone("tap English", "tap Next", "type Phone 1709999999", "screen", "type Server {url}",
                    "tap Login", "wait 2", "screen", "tap OK", "type Phone 1701234567", "tap Login", "wait 2", "tap Disagree", "screen",
                    "back", "tap Deutsch", "tap Weiter", "tap Login", "wait 2", "tap Zustimmen", "screen", "back");

                // The first "screen" comes before a server address is typed, and Login is still
                // disabled at that point.
                Assert.Contains("Button \"Login\" (disabled)", Step(first, "screen", 1));
                Assert.Contains("Popup MessageBox", Step(first, "screen", 2));
                Assert.Contains("StartPageView", Step(first, "screen", 3));
                Assert.Contains("MainPageView", Step(first, "screen", 4));
                // The second "back" is the one expected to close the app.
                Assert.Contains("app closed", Step(first, "back", 2));
                // The server stores the second number typed, with the +49 prefix in front.
                Assert.Contains("+491701234567", session.ServerState());

                // A new run in the same session is the second start; it lands on the dashboard in
                // German, the language chosen last.
                var second = session.Phone("screen");
                Assert.Contains("MainPageView", second);
                Assert.Contains("Offene Touren", second);
            }
        }
    }
}
