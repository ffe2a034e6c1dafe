/*
 * Checks chat end to end and in the chat view models. The phone test opens a conversation, sends a
 * message and inspects the back end's stored messages and read flags. The view-model tests share
 * one initialised ServiceAccessor per test. They cover a conversation whose messages are not
 * loaded yet: pushed messages for it wait for the next cache run, pushes for unknown partners are
 * dropped, and opening it clears only its own notifications and still sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.FCM;
using EvlaTec.Factories;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;
using Xamarin.Forms;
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
                // The conversation is opened by the partner's label, and the message goes through
                // the Entry and the send icon.
                var output = session.Phone(PhoneSession.Login.Concat(new[] { "tap Chat", "wait 3", "screen", "tap Anna", "wait 3", "screen",
                    "type Entry Reached the ramp", "tap ic_send.png", "wait 3", "screen" }).ToArray());

                var list = Job01FirstStartTests.Step(output, "screen", 1);
                // The list shows the last message time as day, month abbreviation and time.
                Assert.Contains("Label \"14. Dec   7:10\"", list);
                Assert.DoesNotContain("busy", list);
                var thread = Job01FirstStartTests.Step(output, "screen", 2);
                Assert.Contains("Good morning Max, tour 1001 is ready for you.", thread);
                // Before any text is typed, the send button is disabled.
                Assert.Contains("Button image=ic_send.png (disabled)", thread);
                var sent = Job01FirstStartTests.Step(output, "screen", 3);
                // The sent message is followed directly by its sent indicator image in the dump.
                Assert.Contains("Label \"Reached the ramp\"\n      Image image=ic_sent_indicator.png", sent);
                var state = session.ServerState();
                // The stored message goes to the opened partner with the phone number as sender.
                Assert.Contains("\"PartnerId\":\"dispo-berlin\",\"SenderId\":\"+491701234567\",\"MessageText\":\"Reached the ramp\"", state);
                // Only the state text before the second partner's entry is searched, so unread
                // messages of that other conversation do not count. The state must contain
                // "dispo-munich", or Substring gets -1 and throws.
                Assert.DoesNotContain("\"IsRead\":false}", state.Substring(0, state.IndexOf("dispo-munich")));
            }
        }
    }

    /// <summary>Issue 15 through the chat view models: conversations whose messages are not loaded yet.</summary>
    [Collection(TestPlatform.Name)]
    public class Job15ChatViewModelTests
    {
        /// <summary>
        /// Created once per test in the constructor and shared by the page view models and the
        /// conversations.
        /// </summary>
        private readonly ServiceAccessor m_Accessor;

        public Job15ChatViewModelTests()
        {
            TestPlatform.Init();
            new ClientAssemblyInitializer().Initialize();
            m_Accessor = DependencyService.Get<ServiceAccessor>();
            m_Accessor.Initialize();
        }

        [Fact]
        public async Task PushedMessagesWaitForTheirConversationsMessagesAndOthersAreSkipped()
        {
            // The conversation's Messages are still null, which stands for messages not yet
            // loaded.
            var chat = (ChatPageViewModel)new PageViewModelFactory().Create(NavigationAction.Chat, m_Accessor);
            var anna = new ConversationViewModel(new ChatPartnerEntity { SenderId = "dispo-berlin" }, m_Accessor.NavigationManager);
            chat.Conversations.Add(anna);

            // "dispo-munich" has no conversation in the list, so this push must be skipped.
            chat.UpdateConversation(new ChatMessageEntity { SenderId = "dispo-munich", MessageText = "Receiver closes at 16:00." });
            chat.UpdateConversation(new ChatMessageEntity { SenderId = "dispo-berlin", MessageText = "Gate 4 please" });
            // A cache run while Messages is still null must not add the pending push.
            await m_Accessor.ChatBLL.StartCachingAsync(new List<ChatPartnerEntity>());
            anna.ConversationEntity.Messages = new List<ChatMessageEntity>();
            // Once a message list exists, the next cache run adds the push that waited.
            await m_Accessor.ChatBLL.StartCachingAsync(new List<ChatPartnerEntity>());

            Assert.Equal("Gate 4 please", Assert.Single(anna.ConversationEntity.Messages).MessageText);
        }

        [Fact]
        public void ConversationWithoutMessagesOpenedAfterAnotherClearsItsOwnNotificationsAndSends()
        {
            var details = (ChatDetailsViewModel)new PageViewModelFactory().Create(NavigationAction.ChatDetails, m_Accessor);
            // Anna's messages are loaded but empty, while Tom's are null.
            var anna = new ConversationViewModel(new ChatPartnerEntity { SenderId = "dispo-berlin", Messages = new List<ChatMessageEntity>() }, m_Accessor.NavigationManager);
            var tom = new ConversationViewModel(new ChatPartnerEntity { SenderId = "dispo-munich" }, m_Accessor.NavigationManager);
            // Adds one notification for Tom, who is opened second.
            m_Accessor.NotificationManager.GetMessageNotifications().Add(new ChatMessageFcmPushNotification(FcmPushNotificationType.ChatMessage, DateTime.Now) { SenderId = "dispo-munich" });

            details.OnNavigatedFrom(NavigationAction.Chat, anna, false);
            // Opening Tom after Anna must clear Tom's notifications, not Anna's.
            details.OnNavigatedFrom(NavigationAction.Chat, tom, false);
            Assert.Empty(m_Accessor.NotificationManager.GetMessageNotifications("dispo-munich"));

            details.UserMessage = "On my way";
            // Even for a conversation with no loaded messages, sending adds the message to the
            // page's list.
            details.SendMessageCommand.Execute(null);
            Assert.Equal("On my way", Assert.Single(details.Messages).MessageText);
        }
    }
}
