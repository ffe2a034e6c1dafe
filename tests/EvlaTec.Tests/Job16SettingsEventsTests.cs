using System.Linq;
using Xunit;
using static EvlaTec.Tests.Job01FirstStartTests;

namespace EvlaTec.Tests
{
    /// <summary>Issue 16: settings (connection test, language) and the event log upload.</summary>
    public class Job16SettingsEventsTests
    {
        private static readonly string[] ToSettings = { "tap Menu", "tap Settings" };

        [Fact]
        public void ConnectionTestReportsSuccessAndThenTheStoppedBackEnd()
        {
            using (var session = new PhoneSession().StartServer())
            {
                var online = session.Phone(PhoneSession.Login.Concat(ToSettings).Concat(new[] { "tap ic_wifi.png", "wait 2", "screen" }).ToArray());
                Assert.Contains("The connection to the server works.", Step(online, "screen"));

                session.StopServer();
                var offline = session.Phone(ToSettings.Concat(new[] { "tap ic_wifi.png", "wait 2", "screen" }).ToArray());
                Assert.Contains("The server could not be reached:", Step(offline, "screen"));
            }
        }

        [Fact]
        public void LanguageChosenInSettingsSwitchesTheTextsAndStaysAfterARestart()
        {
            using (var session = new PhoneSession().StartServer())
            {
                var first = session.Phone(PhoneSession.Login.Concat(ToSettings).Concat(new[] { "pick pickerLanguage Deutsch", "screen", "back", "screen" }).ToArray());
                Assert.Contains("Label \"Allgemeine Einstellungen\"", Step(first, "screen", 1));
                Assert.Contains("Label \"Offene Touren\"", Step(first, "screen", 2));

                var second = session.Phone("screen", "tap Menu", "tap Einstellungen", "screen");
                Assert.Contains("Label \"Verlauf\"", Step(second, "screen", 1));
                Assert.Contains("Picker \"Deutsch (Deutschland)\"", Step(second, "screen", 2));
            }
        }

        [Fact]
        public void UploadSendsTheLoggedEventsAndEmptiesTheLog()
        {
            using (var session = new PhoneSession().StartServer())
            {
                // API tracing (double tap on the header) logs the connection test's request as an event.
                var output = session.Phone(PhoneSession.Login.Concat(ToSettings).Concat(new[] { "tap General settings", "tap ic_wifi.png", "wait 2", "tap OK",
                    "tap Menu", "tap Events", "screen", "tap Upload", "tap Confirm", "wait 2", "screen", "tap OK", "tap Menu", "tap Events", "screen" }).ToArray());

                Assert.Contains("toast: Developer options | APITracing enabled.", Step(output, "tap General settings"));
                Assert.Contains("#lblCreationDate", Step(output, "screen", 1));
                Assert.Contains("The events were uploaded.", Step(output, "screen", 2));
                Assert.DoesNotContain("#lblCreationDate", Step(output, "screen", 3));
                Assert.Contains("[APITracing]", session.ServerState());
            }
        }
    }
}
