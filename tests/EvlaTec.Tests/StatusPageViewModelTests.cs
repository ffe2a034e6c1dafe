using System.Collections.Generic;
using System.Threading.Tasks;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.DataClasses;
using EvlaTec.Factories;
using EvlaTec.Helpers;
using EvlaTec.Localizations;
using EvlaTec.Validations.ViewModelsValidation;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;
using Xamarin.Forms;
using Xunit;

namespace EvlaTec.Tests
{
    [Collection(TestPlatform.Name)]
    public class StatusPageViewModelTests
    {
        public StatusPageViewModelTests()
        {
            TestPlatform.Init();
        }

        private static ShipmentViewModel NewShipment(bool isPickupActive) => new ShipmentViewModel(
            new ShipmentOverviewEntity { OrderNo = 90011, OrderInternalNo = 90001, TourNo = 4711, LoadingAddressId = 1 }, null)
        {
            ShipmentContentEntity = new ShipmentContentEntity
            {
                AppSpedWorkflowEntity = new ShipmentWorkflowEntity
                {
                    WorkflowId = 7,
                    StatusSettings = new List<ShipmentWorkflowStatusSettingsEntity>
                    {
                        new ShipmentWorkflowStatusSettingsEntity
                        {
                            WorkflowStatusType = ShipmentWorkflowStatusType.Pickup, IsActive = isPickupActive,
                            IsSignatureEnabled = true, IsSignatureRequired = true,
                            ShipmentStatusTexts = new List<ShipmentWorkflowStatusEntity> { new ShipmentWorkflowStatusEntity { OrderStatusTextId = 3, Text = "Geladen" } },
                            PhotoSettings = new List<ShipmentWorkflowPhotoSettingsEntity> { new ShipmentWorkflowPhotoSettingsEntity { DocTypeId = 9051, DocTypeName = "CMR", IsPhotoRequired = true } }
                        },
                        new ShipmentWorkflowStatusSettingsEntity { WorkflowStatusType = ShipmentWorkflowStatusType.Delivery, IsActive = false }
                    }
                }
            }
        };

        [Fact]
        public void ShipmentRowEnablesOnlyActiveStatusesOfCachedContent()
        {
            var row = NewShipment(true);

            Assert.False(row.IsPickupEnabled);
            Assert.False(row.IsDetailsEnabled);

            row.IsShipmentCached = true;
            Assert.True(row.IsPickupEnabled);
            Assert.False(row.IsDeliveryEnabled);
            Assert.True(row.IsDetailsEnabled);

            row.ShipmentContentEntity = null;
            Assert.False(row.IsPickupEnabled);
            Assert.False(row.IsDetailsEnabled);
        }

        [Fact]
        public async Task SaveIsRefusedUntilStatusSignatureAndRequiredPhotosAreThere()
        {
            new ClientAssemblyInitializer().Initialize();
            var accessor = DependencyService.Get<ServiceAccessor>();
            accessor.Initialize();
            var page = (StatusPageViewModel)new PageViewModelFactory().Create(NavigationAction.Status, accessor);
            var row = NewShipment(true);
            page.OnNavigatedFrom(NavigationAction.Overview, new StatusViewModelParameter(row, ShipmentWorkflowStatusType.Pickup) { SelectedShipments = { row } }, false);

            var result = new StatusViewModelValidator(page, accessor.ShipmentDocumentStateBLL).ValidateViewModel();
            Assert.False(result.IsViewModelValid);
            Assert.Contains(AppSpedResources.StatusValidationMessageStatusNotSelected, result.ValidationMessage);
            Assert.Contains(AppSpedResources.StatusValidationMessageSignatureRequredText, result.ValidationMessage);
            Assert.Contains("- CMR: " + AppSpedResources.StatusValidationMessagePhotoRequiredText, result.ValidationMessage);

            await page.SaveStatus();
            Assert.False(row.HasPickupStatus);

            page.SelectedShipmentStatus = page.AvailableShipmentStatuses[0];
            page.SignatureBase64 = "iVBORw0KGgo=";
            await page.SaveStatus();
            Assert.False(row.HasPickupStatus);

            page.Documents[0].Photos.Add(new PhotoViewModel(page.Documents[0], new byte[] { 1, 2, 3 }, "cmr.jpg"));
            Assert.True(new StatusViewModelValidator(page, accessor.ShipmentDocumentStateBLL).ValidateViewModel().IsViewModelValid);
            await page.SaveStatus();
            Assert.True(row.HasPickupStatus);
        }
    }
}
