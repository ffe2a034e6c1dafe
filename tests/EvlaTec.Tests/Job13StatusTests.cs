/*
 * Checks that status changes set on a station reach the back end. The first test records a pickup
 * with sub-status, note, photo and signature, then reads the server's stored state. The second
 * seeds a broken server template for one status. It checks that choosing that status shows the
 * default page, not the template of the status chosen just before.
 */
using System;
using System.IO;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>Issue 13: set a pickup status with sub-status, photo and signature on a station.</summary>
    public class Job13StatusTests
    {
        [Fact]
        public void PickupWithPhotoAndSignatureReachesTheBackEnd()
        {
            // Writes a one-pixel PNG from inline base64 to a temp file for the phone's "photo"
            // command.
            var photo = Path.Combine(Path.GetTempPath(), "job13-cmr.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            using (var session = new PhoneSession().StartServer())
            {
                session.Phone(PhoneSession.Login);
                // "type Editor at ramp 4" types "at ramp 4" into the Editor. "photo" provides the
                // file that tapping the camera-add icon then picks up, and "draw" supplies the
                // signature.
                var output = session.Phone("tap Status", "type Entry 1001", "tap ic_refresh_button.png", "wait 2", "tap Save",
                    "tap ic_pickup.png", "pick Select Loaded", "tap Switch[1]", "type Editor at ramp 4", "photo " + photo,
                    "tap ic_camera_add.png", "draw", "tap Pickup", "wait 3", "screen");

                // Once the pickup is sent, the app is back on the overview.
                Assert.Contains("OverviewPageView", Job01FirstStartTests.Step(output, "screen"));
                var state = session.ServerState();
                // The note typed in the Editor is stored as the Text of the first status entry for
                // order 70001.
                Assert.Contains("\"OrderId\":70001,\"OrderStatusId\":10,\"Text\":\"at ramp 4\"", state);
                Assert.Contains("\"OrderId\":70001,\"OrderStatusId\":11", state);
                Assert.Contains("\"DMSDocTypeId\":100", state);
                Assert.Contains("\"FileName\":\"Signature.png\"", state);
                Assert.Contains("\"HasPickupStatus\":true", state);
            }
        }

        [Fact]
        public void StatusWhoseServerTemplateFailsGetsTheDefaultPageNotAnotherStatusTemplate()
        {
            var photo = Path.Combine(Path.GetTempPath(), "job13-note.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            var seed = Path.Combine(Path.GetTempPath(), "job13-broken-template.json");
            // Inserts a "1_23" template at the start of StatusExTemplates. Its ContentPage
            // contains an element the XAML loader cannot resolve, so building that page fails.
            File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/WebApiServer/seed.json"))
                .Replace("\"StatusExTemplates\": {", "\"StatusExTemplates\": { \"1_23\": \"<ContentPage xmlns=\\\"http://xamarin.com/schemas/2014/forms\\\"><Labl Text=\\\"Damage\\\" /></ContentPage>\","));
            using (var session = new PhoneSession().StartServer(seed))
            {
                session.Phone(PhoneSession.Login);
                // The first pass opens "Delivered", whose template shows a weight field. After
                // "back", the same page switches to "Delivered damaged" and submits again.
                var output = session.Phone("tap Status", "type Entry 1001", "tap ic_refresh_button.png", "wait 2", "tap Save",
                    "tap ic_delivery.png", "pick Select Delivered", "photo " + photo, "tap ic_camera_add.png", "draw", "tap Delivery", "wait 3", "screen",
                    "back", "pick Select Delivered damaged", "tap Delivery", "wait 3", "screen");

                // The first dump shows the "Delivered" status template, with its weight label.
                Assert.Contains("Label \"Weight (kg)\"", Job01FirstStartTests.Step(output, "screen", 1));
                var damaged = Job01FirstStartTests.Step(output, "screen", 2);
                Assert.Contains("ExternalTablesPage", damaged);
                Assert.Contains("Default templates page.", damaged);
                // The failing template falls back to the default page, and the "Delivered" fields
                // must not carry over.
                Assert.DoesNotContain("Weight (kg)", damaged);
            }
        }
    }
}
