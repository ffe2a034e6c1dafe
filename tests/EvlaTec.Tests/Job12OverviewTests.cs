using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>Issue 12: load a tour, verify its licence plates, open a shipment's details.</summary>
    public class Job12OverviewTests
    {
        [Fact]
        public void LoadedTourShowsStationsPlatesAndShipmentDetails()
        {
            using (var session = new PhoneSession().StartServer())
            {
                session.Phone(PhoneSession.Login);
                var output = session.Phone("tap Status", "type Entry 1001", "tap ic_refresh_button.png", "screen",
                    "type B-EV 1001 B-XY 11", "tap Save", "tap ic_refresh_button.png", "screen",
                    "tap 1700001", "screen", "tap Delivery information", "screen");

                var loaded = Job01FirstStartTests.Step(output, "screen", 1);
                Assert.Contains("Alpha Logistik GmbH", loaded);
                Assert.Contains("\"1700003\"", loaded);
                Assert.Contains("Popup LicensePlateEditorView", loaded);
                var verified = Job01FirstStartTests.Step(output, "screen", 2);
                Assert.Contains("\"B-XY 11\" #lblTruckLicensePlate", verified);
                Assert.DoesNotContain("Popup", verified);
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
    }
}
