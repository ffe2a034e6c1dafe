/*
 * Drives the push path in two ways. One test runs the back-end stub and the phone process through
 * PhoneSession, logs in, has the server store a chat message, and then types raw push payloads
 * into the phone. It checks the notification list and the chat page that opening a notification
 * shows. The other test calls NotificationLauncher in process and reads back each posted
 * notification's intent to see which sender it opens. That test joins the platform collection
 * because it uses the process-wide DependencyService.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.FCM;
using EvlaTec.Droid.Helpers;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Helpers;
using Xamarin.Forms;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>Issue 18: the push token reaches the back end; a chat push becomes a notification that opens the chat.</summary>
    public class Job18PushTests
    {
        [Fact]
        public async Task ChatPushShowsANotificationThatOpensTheChat()
        {
            using (var session = new PhoneSession().StartServer())
            using (var http = new HttpClient())
            {
                // Login runs first, so the MessagingKeys check on the server state further down
                // has a key to find.
                session.Phone(PhoneSession.Login);
                var posted = await http.PostAsync(session.Url + "/stub/chat", new StringContent("{\"User\":\"+491701234567\",\"PartnerId\":\"dispo-munich\",\"MessageText\":\"Gate 4 please\"}", Encoding.UTF8, "application/json"));
                // The stub answers with the new message's ID, which the chat push below carries as
                // WebSpedChatMessageId.
                var id = await posted.Content.ReadAsStringAsync();
                // A push with an unknown message type comes first, and the later checks need the
                // phone to go on and handle the chat push after it. In the chat payload every
                // value is a string: the text fields carry one more level of JSON quoting, and
                // MessageText is also percent-encoded.
                var output = session.Phone("sleep", "push {\"MessageType\":\"\\\"Unknown\\\"\"}",
                    "push {\"MessageType\":\"2\",\"WebSpedChatMessageId\":\"" + id + "\",\"SentOn\":\"\\\"2026-12-14T09:00:00\\\"\",\"SenderId\":\"\\\"dispo-munich\\\"\",\"ReceiverId\":\"\\\"+491701234567\\\"\",\"MessageText\":\"%22Gate%204%20please%22\",\"IsRead\":\"false\"}",
                    "notifications", "open-notification 2", "wait 2", "screen");

                Assert.Contains("\"MessagingKeys\":[{\"MessagingKey\":\"", session.ServerState());
                Assert.Contains("2. dispo-munich | Gate 4 please", output);
                var chat = Job01FirstStartTests.Step(output, "screen");
                Assert.Contains("ChatPageView", chat);
                Assert.Contains("Image image=ic_notification_circle.png\n      Label \"Gate 4 please\"", chat);
            }
        }
    }

    /// <summary>Issue 18: each chat notification posted in the background opens its own sender.</summary>
    [Collection(TestPlatform.Name)]
    public class Job18PushNotificationTests
    {
        [Fact]
        public void EachChatNotificationKeepsItsOwnSenderUntilTapped()
        {
            TestPlatform.Init();
            DependencyService.Register<INotificationManager, NotificationManager>();
            var unread = DependencyService.Get<INotificationManager>().GetMessageNotifications();
            var launcher = new NotificationLauncher();
            unread.Clear();

            // As the app does in the background: the push joins the unread list, then is posted.
            string Post(string sender)
            {
                var push = new ChatMessageFcmPushNotification(FcmPushNotificationType.ChatMessage, DateTime.Now) { SenderId = sender, MessageText = "Gate 4 please" };
                unread.Add(push);
                launcher.DisplayNotification(push, true);
                // The notification is picked by its title, so the senderId extra read here belongs
                // to this sender's newest notification even while others are still posted.
                return Android.App.NotificationManager.Posted.Last(n => n.Notification.Title == sender).Notification.ContentIntent.Intent.GetStringExtra("senderId");
            }

            try
            {
                Assert.Equal("dispo-berlin", Post("dispo-berlin"));
                Assert.Equal("dispo-munich", Post("dispo-munich"));
                // Reading the chats empties the list, so the next notification takes the first one's ID again.
                unread.Clear();
                Assert.Equal("dispo-hamburg", Post("dispo-hamburg"));
            }
            finally
            {
                // The unread list and the posted notifications outlive the test, so both are
                // emptied even when an assertion fails.
                unread.Clear();
                launcher.RemoveAllNotifications();
            }
        }
    }
}
