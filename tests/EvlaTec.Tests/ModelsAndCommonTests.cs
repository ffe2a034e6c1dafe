/*
 * Checks the entity models against server JSON and against each other. Odd or missing server
 * values must come out as the numbers and texts the app uses, entities must compare the way sets
 * and lists rely on, and enum members must keep the numbers they travel as. None of these tests
 * needs the platform setup.
 */
using System.Collections.Generic;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.Entities.Events;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.WebApi;
using Newtonsoft.Json;
using Xunit;

namespace EvlaTec.Tests
{
    public class ModelsAndCommonTests
    {
        [Fact]
        public void ServerJsonIsReadThroughTheConverters()
        {
            // Each number arrives in a different form: quoted, bare, null, empty, a word that is
            // no number, and a value with a decimal part.
            var overview = JsonConvert.DeserializeObject<ShipmentOverviewEntity>(
                "{\"TourIntNr\":\"17\",\"TourNr\":4711,\"AufNr\":null,\"AufIntNr\":\"\",\"BelNr\":\"x\",\"EntNr\":12.0,\"LPosNr\":\"Tour A\",\"TourType\":0}");
            Assert.Equal(17, overview.TourId);
            Assert.Equal(4711, overview.TourNo);
            // Null, an empty string and a text that is no number all become a null number, while
            // 12.0 becomes 12.
            Assert.Null(overview.OrderNo);
            Assert.Null(overview.OrderInternalNo);
            Assert.Null(overview.LoadingAddressId);
            Assert.Equal(12, overview.UnloadingAddressId);
            // A TourType of 0 reads as Workflow, which shares its value with Fix, as the enum test
            // below shows.
            Assert.Equal(TourType.Workflow, overview.TourType);

            var content = JsonConvert.DeserializeObject<ShipmentContentEntity>("{\"CarrierId\":null,\"OrderId\":\"301\",\"TourType\":\"2\"}");
            // A null for the non-nullable CarrierId comes out as 0, and the quoted "2" for
            // TourType comes out as History.
            Assert.Equal(0, content.CarrierId);
            Assert.Equal(301, content.OrderId);
            Assert.Equal(TourType.History, content.TourType);

            var settings = JsonConvert.DeserializeObject<WebApiSettingsEntity>("{\"MinimumDistance\":\"25\",\"MinimumTime\":\"\",\"ApiStopMode\":1,\"TourAcknowledgeStatusId\":9}");
            Assert.Equal(25, settings.MinimumDistance);
            Assert.Equal(0, settings.MinimumTime);
            Assert.Equal(StationDisplayMode.MultipleStation, settings.ApiStopMode);
            Assert.Equal(9, settings.TourAcknowledgeStatusId);

            var messages = JsonConvert.DeserializeObject<List<ChatMessageEntity>>(
                "[{\"WebSpedChatMessageId\":\"42\",\"MessageText\":\"Gr%C3%BC%C3%9Fe+aus+M%C3%BCnchen%21\",\"SenderId\":\"+4917012345\",\"CreatedOn\":\"2024-05-01T13:45:12\",\"IsRead\":false},{\"WebSpedChatMessageId\":43,\"MessageText\":null}]");
            Assert.Equal(42, messages[0].WebSpedChatMessageId);
            // Texts arrive percent-encoded with + for a space and are decoded on reading; a null
            // text stays null.
            Assert.Equal("Grüße aus München!", messages[0].MessageText);
            Assert.Equal("+4917012345", messages[0].SenderId);
            Assert.Null(messages[1].MessageText);

            var partner = JsonConvert.DeserializeObject<ChatPartnerEntity>("{\"SenderId\":\"dispo\",\"SenderFirstName\":\"J%C3%BCrgen\",\"SenderLastName\":\"M%C3%BCller\",\"LastChatMessageText\":\"Bis+morgen\"}");
            Assert.Equal("Jürgen", partner.SenderFirstName);
            Assert.Equal("Müller", partner.SenderLastName);
            Assert.Equal("Bis morgen", partner.LastChatMessageText);
            // Writing the entity and reading it back keeps the decoded text, so the written form
            // is one the reader decodes again.
            Assert.Equal("Grüße aus München!", JsonConvert.DeserializeObject<ChatMessageEntity>(JsonConvert.SerializeObject(messages[0])).MessageText);
        }

        [Fact]
        public void EntitiesCompareAsTheCodeExpects()
        {
            var saved = new ChatMessageEntity { EvlaTecId = 5 };
            var set = new HashSet<object> { saved, new ChatMessageEntity(), new ChatMessageEntity() };
            // Two entities with no ID set are not equal, so both new rows stay in the set beside
            // the saved one.
            Assert.Equal(3, set.Count);
            // A saved entity is matched by its ID alone; a different MessageText does not matter.
            Assert.Contains(new ChatMessageEntity { EvlaTecId = 5, MessageText = "other" }, set);
            // Equal IDs on different entity types do not make the entities equal.
            Assert.False(saved.Equals(new ChatPartnerEntity { EvlaTecId = 5 }));

            // Two new rows are told apart: removing the second one leaves the first.
            var first = new ChatMessageEntity { MessageText = "first" };
            var second = new ChatMessageEntity { MessageText = "second" };
            var rows = new List<ChatMessageEntity> { first, second };
            Assert.True(rows.Remove(second));
            Assert.Same(first, Assert.Single(rows));

            var a = new WebApiSettingsEntity { MinimumDistance = 5, MinimumTime = 7, AllowBackgroundUpdates = true, LegalNoticeURL = "a" };
            var b = new WebApiSettingsEntity { MinimumDistance = 5, MinimumTime = 7, AllowBackgroundUpdates = true, LegalNoticeURL = "b" };
            // Settings compare without LegalNoticeURL. These two differ only there, so they are
            // equal and hash alike until AllowBackgroundUpdates differs.
            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            b.AllowBackgroundUpdates = false;
            Assert.NotEqual(a, b);
            Assert.NotEqual(a.GetHashCode(), b.GetHashCode());
        }

        [Fact]
        public void EnumsKeepTheNumbersTheyTravelAs()
        {
            Assert.Equal(0, (int)TourType.Fix);
            // Workflow and Active share Fix's value 0, just as Ready shares Pickup's value and
            // Loaded shares Delivery's.
            Assert.Equal(TourType.Fix, TourType.Workflow);
            Assert.Equal(TourType.Fix, TourType.Active);
            Assert.Equal(ShipmentWorkflowStatusType.Pickup, ShipmentWorkflowStatusType.Ready);
            Assert.Equal(ShipmentWorkflowStatusType.Delivery, ShipmentWorkflowStatusType.Loaded);
            Assert.Equal(WebApiConfigurationType.Standard, default(WebApiConfigurationType));

            // Json.NET reads this enum from a quoted name as well as from a bare number.
            Assert.Equal(FcmPushNotificationType.ROUTE, JsonConvert.DeserializeObject<FcmPushNotificationType>("\"Tour_was_updated\""));
            Assert.Equal(FcmPushNotificationType.CHAT_MESSAGE, JsonConvert.DeserializeObject<FcmPushNotificationType>("2"));
            // The name of User_Sent_New_Message parses back to MESSAGE_READEN, so the two members
            // share one value.
            Assert.Equal(FcmPushNotificationType.MESSAGE_READEN, System.Enum.Parse<FcmPushNotificationType>(FcmPushNotificationType.User_Sent_New_Message.ToString()));

            string json = JsonConvert.SerializeObject(new EventEntity { EventType = EventType.Error, EvlaTecEventsGroupEntityId = 3 });
            Assert.Contains("\"EventType\":2", json);
            Assert.Contains("\"EvlaTecEventsGroupEntityId\":3", json);
        }
    }
}
