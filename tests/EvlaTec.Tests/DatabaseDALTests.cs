/*
 * Checks the database DAL classes directly: storing nested entities, reading them back by the keys
 * the BLL uses, and deleting parents with their child rows. The constructor runs for each test; it
 * initializes the platform and the DAL, empties every database, and clears TestPlatform.Errors.
 * Each test then ends by asserting that no error was recorded along the way. CreateWebApi stores
 * the parent web API whose EvlaTecId the other rows point to through AppSpedWebApiEntityId or an
 * explicit web API id argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Chat;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.DAL.Database.Events;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.DAL.Database.Station;
using EvlaTec.Core.DAL.Database.WebApi;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Models.Entities.Events;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.Station;
using EvlaTec.Core.Models.Entities.WebApi;
using Xunit;

namespace EvlaTec.Tests
{
    [Collection(TestPlatform.Name)]
    public class DatabaseDALTests
    {
        /// <summary>
        /// Order matters: the platform is set up before the DAL initializer, and both before the
        /// databases are cleared. Errors from this setup are discarded.
        /// </summary>
        public DatabaseDALTests()
        {
            TestPlatform.Init();
            new DatabaseDALAssemblyInitializer().Initialize();
            new DatabasesManager().ClearDatabases();
            TestPlatform.Errors.Clear();
        }

        /// <summary>
        /// Create fills in EvlaTecId, which the tests use as the parent key for everything they
        /// store.
        /// </summary>
        private static WebApiEntity CreateWebApi()
        {
            var webApi = new WebApiEntity
            {
                URL = new Uri("http://127.0.0.1:5000/"),
                ConfigurationType = WebApiConfigurationType.Standard,
                AppSpedWebApiSettingsEntity = new WebApiSettingsEntity
                {
                    NamedTemplates = new List<NamedTemplateEntity> { NamedTemplateEntity.GetPatialTemplateEntity(0, "Footer", "<Label/>") },
                    ExternalTableTemplates = new List<ExternalTableTemplateEntity> { new ExternalTableTemplateEntity("<Entry/>", 7, 3) }
                },
                EvlaTecWebApiTokenEntity = new WebApiTokenEntity("tok", DateTimeOffset.UtcNow.AddHours(1))
            };
            new WebApiDatabaseDAL().Create(webApi);
            return webApi;
        }

        [Fact]
        public void WebApiComesBackWithItsChildrenAndSurvivesClearingAllButTheConfig()
        {
            var dal = new WebApiDatabaseDAL();
            var webApi = CreateWebApi();
            // The cached tour number is a field of the web API row itself, so it should survive
            // the clearing below.
            dal.UpdateCachedTourNo(webApi.EvlaTecId, 4711);
            new ShipmentOverviewDatabaseDAL().Create(new List<ShipmentOverviewEntity> { new ShipmentOverviewEntity { TourNo = 4711 } }, 4711, webApi.EvlaTecId);

            Assert.True(dal.IsStandardWebApiExists());
            Assert.Equal(new[] { webApi.EvlaTecId }, dal.ReadAllWebApiIds());

            // Removes cached data such as the overview stored above, but keeps the web API with
            // its cached tour, token and templates.
            new DatabasesManager().ClearDatabasesWithoutWebApisConfig();

            Assert.False(new ShipmentOverviewDatabaseDAL().IsAnyByWebApi(webApi.EvlaTecId));
            var read = dal.Read(webApi.EvlaTecId);
            Assert.Equal(4711, read.CachedTourNo);
            Assert.Equal("tok", read.EvlaTecWebApiTokenEntity.Token);
            Assert.Equal("Footer", Assert.Single(read.AppSpedWebApiSettingsEntity.NamedTemplates).Name);
            Assert.Equal(7, Assert.Single(read.AppSpedWebApiSettingsEntity.ExternalTableTemplates).StatusId);
            Assert.Empty(TestPlatform.Errors);
        }

        [Fact]
        public void ShipmentsAreReadByTheBllKeysAndDeletedWithTheirWebApi()
        {
            var webApi = CreateWebApi();
            var overviewDal = new ShipmentOverviewDatabaseDAL();
            var contentDal = new ShipmentContentDatabaseDAL();
            // 301 and 302 are in tour 4711 without a TourType. 303 is the same tour but Pending,
            // and 304 is in tour 99, so only the first two match a Workflow read of 4711.
            var overviews = new List<ShipmentOverviewEntity>
            {
                new ShipmentOverviewEntity { TourNo = 4711, OrderInternalNo = 301 },
                new ShipmentOverviewEntity { TourNo = 4711, OrderInternalNo = 302 },
                new ShipmentOverviewEntity { TourNo = 4711, OrderInternalNo = 303, TourType = TourType.Pending },
                new ShipmentOverviewEntity { TourNo = 99, OrderInternalNo = 304 }
            };
            overviewDal.Create(overviews, 4711, webApi.EvlaTecId);
            contentDal.Create(new ShipmentContentEntity
            {
                OrderId = 301, TourNo = 4711, AppSpedWebApiEntityId = webApi.EvlaTecId,
                Details = new List<ShipmentTrackAndTracePositionEntity> { new ShipmentTrackAndTracePositionEntity { DetailId = 1, Content = "Pallets" } },
                AppSpedWorkflowEntity = new ShipmentWorkflowEntity
                {
                    Name = "Delivery",
                    StatusSettings = new List<ShipmentWorkflowStatusSettingsEntity>
                    {
                        new ShipmentWorkflowStatusSettingsEntity
                        {
                            WorkflowStatusType = ShipmentWorkflowStatusType.Delivery,
                            ShipmentStatusTexts = new List<ShipmentWorkflowStatusEntity>
                            {
                                new ShipmentWorkflowStatusEntity { OrderStatusTextId = 5, Text = "Delivered", AdditionalStatusTexts = new List<ShipmentWorkflowStatusEntity> { new ShipmentWorkflowStatusEntity { OrderStatusTextId = 6, Text = "Damaged" } } }
                            },
                            PhotoSettings = new List<ShipmentWorkflowPhotoSettingsEntity> { new ShipmentWorkflowPhotoSettingsEntity { NumberOfPhotos = 2 } }
                        }
                    }
                }
            });

            // Overviews created without a TourType are read back under TourType.Workflow.
            Assert.Equal(new int?[] { 301, 302 }, overviewDal.ReadByTourNo(4711, TourType.Workflow).Select(s => s.OrderInternalNo));
            // An overview's EvlaTecId maps back to its OrderInternalNo, here 301.
            Assert.Equal(301, overviewDal.ReadOrderIdByOverviewId(overviews[0].EvlaTecId));
            Assert.True(overviewDal.IsAnyByWebApi(webApi.EvlaTecId));
            // A content is found only under its own tour type; a null order id finds nothing
            // rather than failing.
            Assert.True(contentDal.CheckIfExistsByOrderId(301, TourType.Workflow));
            Assert.False(contentDal.CheckIfExistsByOrderId(301, TourType.History));
            Assert.False(contentDal.CheckIfExistsByOrderId(null, TourType.Workflow));

            // Reading by order id returns the whole tree: details, workflow, status settings,
            // status texts with their additional texts, and photo settings.
            var content = contentDal.ReadByOrderId(301, TourType.Workflow);
            Assert.Equal("Pallets", Assert.Single(content.Details).Content);
            var settings = Assert.Single(content.AppSpedWorkflowEntity.StatusSettings);
            var status = Assert.Single(settings.ShipmentStatusTexts);
            Assert.Equal("Damaged", Assert.Single(status.AdditionalStatusTexts).Text);
            Assert.Equal(2, Assert.Single(settings.PhotoSettings).NumberOfPhotos);

            // Delete takes the entity, so the web API is read back first.
            new WebApiDatabaseDAL().Delete(new WebApiDatabaseDAL().Read(webApi.EvlaTecId));

            // Deleting the web API takes its overviews, contents and their nested rows with it,
            // and no standard web API remains.
            Assert.False(overviewDal.IsAnyByWebApi(webApi.EvlaTecId));
            Assert.Null(contentDal.ReadByOrderId(301, TourType.Workflow));
            Assert.Empty(new DatabaseDAL<ShipmentTrackAndTracePositionEntity>().ReadAll());
            Assert.Empty(new DatabaseDAL<ShipmentWorkflowStatusEntity>().ReadAll());
            Assert.False(new WebApiDatabaseDAL().IsStandardWebApiExists());
            Assert.Empty(TestPlatform.Errors);
        }

        [Fact]
        public void DeletesRemoveTheContentsOfTheirTourTypeAndTheChildrenOfEveryMatchingParent()
        {
            int webApiId = CreateWebApi().EvlaTecId;
            var contentDal = new ShipmentContentDatabaseDAL();
            var positionDal = new DatabaseDAL<ShipmentTrackAndTracePositionEntity>();
            // Each content has one position whose DetailId equals its order id, so a leftover
            // child row would show up in positionDal.ReadAll().
            ShipmentContentEntity Content(int orderId, TourType tourType) => new ShipmentContentEntity
            {
                OrderId = orderId, TourNo = 4711, TourType = tourType, AppSpedWebApiEntityId = webApiId,
                Details = new List<ShipmentTrackAndTracePositionEntity> { new ShipmentTrackAndTracePositionEntity { DetailId = orderId } }
            };

            // Refreshing the pending tours drops the pending contents and keeps those of the current tour.
            contentDal.CreateAll(new[] { Content(301, TourType.Workflow), Content(401, TourType.Pending) });
            // Deleting pending overviews also removes pending contents; the Workflow content 301
            // must stay.
            new ShipmentOverviewDatabaseDAL().DeleteAll(webApiId, TourType.Pending);
            Assert.NotNull(contentDal.ReadByOrderId(301, TourType.Workflow));
            Assert.False(contentDal.CheckIfExistsByOrderId(401, TourType.Pending));
            contentDal.Create(Content(402, TourType.Pending));
            // Deleting pending stations does the same for a pending content created after the
            // first delete.
            new StationDatabaseDAL().DeleteAll(webApiId, TourType.Pending);
            Assert.NotNull(contentDal.ReadByOrderId(301, TourType.Workflow));
            Assert.False(contentDal.CheckIfExistsByOrderId(402, TourType.Pending));

            // A value that matches several contents removes the child rows of each of them.
            contentDal.Create(Content(302, TourType.Workflow));
            // The value is given as a string and matched against the named column; here it matches
            // contents 301 and 302.
            contentDal.Delete("4711", nameof(ShipmentContentEntity.TourNo));
            Assert.Empty(positionDal.ReadAll());
            contentDal.CreateAll(new[] { Content(303, TourType.Workflow), Content(304, TourType.Workflow) });
            // DeleteAll with the same value removes both the child positions and the contents
            // themselves.
            contentDal.DeleteAll("4711", nameof(ShipmentContentEntity.TourNo));
            Assert.Empty(positionDal.ReadAll());
            Assert.Empty(contentDal.ReadAll());
            Assert.Empty(TestPlatform.Errors);
        }

        [Fact]
        public void StationsChatEventsAndPlatesComeBackWithTheirChildRows()
        {
            int webApiId = CreateWebApi().EvlaTecId;
            var stationDal = new StationDatabaseDAL();
            stationDal.CreateAll(new List<StationEntity>
            {
                new StationEntity
                {
                    // The station has a coordinate, one shipment and one transport section, all of
                    // which must be read back with it.
                    TourNo = 7, TourType = TourType.Pending, AppSpedWebApiEntityId = webApiId, Coordinate = new LocationCoordinatesEntity { Latitude = 52.5 },
                    Shipments = new List<ShipmentOverviewEntity> { new ShipmentOverviewEntity { TourNo = 7, OrderInternalNo = 301, TourType = TourType.Pending } },
                    TransportSectionIds = new List<TransportSectionEntity> { new TransportSectionEntity { TransportSectionId = 301 } }
                }
            });
            var station = Assert.Single(stationDal.ReadByTourNo(7, TourType.Pending));
            Assert.Equal(52.5, station.Coordinate.Latitude);
            Assert.Equal(301, Assert.Single(station.TransportSectionIds).TransportSectionId);
            // ReadAll by web API and tour type returns containers whose Stations carry their
            // shipments.
            Assert.Equal(301, Assert.Single(Assert.Single(Assert.Single(stationDal.ReadAll(webApiId, TourType.Pending)).Stations).Shipments).OrderInternalNo);

            var partnerDal = new ChatPartnerDatabaseDAL();
            var messageDal = new ChatMessageDatabaseDAL();
            var partner = new ChatPartnerEntity
            {
                SenderId = "dispo", AppSpedWebApiEntityId = webApiId,
                Messages = new List<ChatMessageEntity>
                {
                    new ChatMessageEntity { WebSpedChatMessageId = 42, SenderId = "dispo", IsRead = true, IsMessageTextSynchronizedWithWebApi = true, CreatedOn = DateTime.Now },
                    new ChatMessageEntity { MessageText = "unsent", SenderId = "me", IsRead = true, CreatedOn = DateTime.Now }
                }
            };
            partnerDal.Create(partner);
            Assert.Equal(partner.EvlaTecId, partnerDal.GetPartnerBySenderId("dispo").EvlaTecId);
            Assert.True(messageDal.CheckIfPartnerHasMessages(partner.EvlaTecId));
            Assert.True(messageDal.CheckIfPartnerHasMessage(partner.EvlaTecId, 42));
            // The check matches on the WebSpedChatMessageId; 43 belongs to no message.
            Assert.False(messageDal.CheckIfPartnerHasMessage(partner.EvlaTecId, 43));
            Assert.Equal("unsent", Assert.Single(messageDal.ReadNotSynchronizedMessages()).MessageText);
            Assert.Equal(2, Assert.Single(partnerDal.ReadAllByWebApi(webApiId)).Messages.Count);
            // Deleting the partners with true also leaves no message rows.
            partnerDal.DeleteAllByWebApi(webApiId, true);
            Assert.Empty(messageDal.ReadAll());

            var groupDal = new EventsGroupDatabaseDAL();
            var group = new EventsGroupEntity { AppSpedWebApiEntityId = webApiId, CreationTime = DateTime.Now, Events = new List<EventEntity> { new EventEntity { EventMessage = "boom", EventDate = DateTime.Now } } };
            groupDal.Create(group);
            // With false, the group comes back without its events (Events is null), while Read
            // below loads them.
            Assert.Null(Assert.Single(groupDal.ReadAllByWebApi(webApiId, false)).Events);
            var storedEvent = Assert.Single(groupDal.Read(group.EvlaTecId).Events);
            // Removes a single event by its own id; the group stays readable with an empty list.
            groupDal.DeleteEventById(storedEvent.EvlaTecId);
            Assert.Empty(groupDal.Read(group.EvlaTecId).Events);

            var plateDal = new ShipmentVerifyLicensePlateDatabaseDAL();
            Assert.False(plateDal.IsAnyWithTourNo(7, webApiId));
            plateDal.Create(new ShipmentVerifyLicensePlateEntity { TourNo = 7, AppSpedWebApiEntityId = webApiId });
            Assert.True(plateDal.IsAnyWithTourNo(7, webApiId));
            // A stored plate row starts as not verified until SetIsLicensePlateVerified sets the
            // flag.
            Assert.False(plateDal.GetIsLicensePlateVerified(7, webApiId));
            plateDal.SetIsLicensePlateVerified(7, webApiId, true);
            Assert.True(plateDal.GetIsLicensePlateVerified(7, webApiId));
            Assert.Empty(TestPlatform.Errors);
        }
    }
}
