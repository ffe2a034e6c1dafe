using System.Linq;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>Issue 15: open a conversation (its unread messages become read) and send a message to dispatch.</summary>
    public class Job15ChatTests
    {
        [Fact]
        public void OpenedConversationSendsAMessageTheBackEndHolds()
        {
            using (var session = new PhoneSession().StartServer())
            {
                var output = session.Phone(PhoneSession.Login.Concat(new[] { "tap Chat", "wait 1", "screen", "tap Anna", "wait 1", "screen",
                    "type Entry Reached the ramp", "tap ic_send.png", "wait 1", "screen" }).ToArray());

                var list = Job01FirstStartTests.Step(output, "screen", 1);
                Assert.Contains("Label \"14. Dec   7:10\"", list);
                Assert.DoesNotContain("busy", list);
                var thread = Job01FirstStartTests.Step(output, "screen", 2);
                Assert.Contains("Good morning Max, tour 1001 is ready for you.", thread);
                Assert.Contains("Button image=ic_send.png (disabled)", thread);
                var sent = Job01FirstStartTests.Step(output, "screen", 3);
                Assert.Contains("Label \"Reached the ramp\"\n      Image image=ic_sent_indicator.png", sent);
                var state = session.ServerState();
                Assert.Contains("\"PartnerId\":\"dispo-berlin\",\"SenderId\":\"+491701234567\",\"MessageText\":\"Reached the ramp\"", state);
                Assert.DoesNotContain("\"IsRead\":false}", state.Substring(0, state.IndexOf("dispo-munich")));
            }
        }
    }
}
