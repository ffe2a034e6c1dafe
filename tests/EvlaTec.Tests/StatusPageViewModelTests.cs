/*
 * Tests the status screen's parts in process: a shipment row's enabled states, the status page's
 * validator and save, its photo commands, the signature pad's image and the extra-order-fields
 * page. NewShipment builds one shipment whose workflow has a pickup step, active or not, that
 * needs a status, a signature and one photo, plus an inactive delivery step. The page tests run
 * the client initializer, get their view model from PageViewModelFactory, and hand the row in
 * through OnNavigatedFrom, as navigation from the overview does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvlaTec.Controls;
using EvlaTec.Controls.TouchTracking;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.DataClasses;
using EvlaTec.Factories;
using EvlaTec.Helpers;
using EvlaTec.Localizations;
using EvlaTec.Validations.ViewModelsValidation;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;
using SkiaSharp;
using SkiaSharp.Views.Forms;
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

        /// <summary>
        /// The pickup step's active flag is the only input. The pickup step's signature and photo
        /// requirements are what the save test has to meet before the pickup status is set.
        /// </summary>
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

            // A row whose content is not cached enables neither the pickup step nor the details,
            // even though the step is active.
            Assert.False(row.IsPickupEnabled);
            Assert.False(row.IsDetailsEnabled);

            row.IsShipmentCached = true;
            Assert.True(row.IsPickupEnabled);
            Assert.False(row.IsDeliveryEnabled);
            Assert.True(row.IsDetailsEnabled);

            // Dropping the content disables both again, although IsShipmentCached is still true.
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
            // The row is passed both as the current shipment and in SelectedShipments.
            page.OnNavigatedFrom(NavigationAction.Overview, new StatusViewModelParameter(row, ShipmentWorkflowStatusType.Pickup) { SelectedShipments = { row } }, false);

            var validator = new StatusViewModelValidator(page, accessor.ShipmentDocumentStateBLL);
            var result = validator.ValidateViewModel();
            Assert.False(result.IsViewModelValid);
            // With nothing done, the message names all three missing parts, with the photo one
            // listed under its document type name ("- CMR: ...").
            Assert.Contains(AppSpedResources.StatusValidationMessageStatusNotSelected, result.ValidationMessage);
            Assert.Contains(AppSpedResources.StatusValidationMessageSignatureRequredText, result.ValidationMessage);
            Assert.Contains("- CMR: " + AppSpedResources.StatusValidationMessagePhotoRequiredText, result.ValidationMessage);

            // Saving a page that fails validation leaves the row without pickup status, and so
            // does saving after the status and signature are set but the photo is still missing.
            await page.SaveStatus();
            Assert.False(row.HasPickupStatus);

            page.SelectedShipmentStatus = page.AvailableShipmentStatuses[0];
            page.SignatureBase64 = "iVBORw0KGgo=";
            Assert.DoesNotContain(AppSpedResources.StatusValidationMessageStatusNotSelected, validator.ValidateViewModel().ValidationMessage);
            await page.SaveStatus();
            Assert.False(row.HasPickupStatus);

            // A photo on the one required document is the last missing part, so only the save
            // after it sets the pickup status.
            page.Documents[0].Photos.Add(new PhotoViewModel(page.Documents[0], new byte[] { 1, 2, 3 }, "cmr.jpg"));
            Assert.True(new StatusViewModelValidator(page, accessor.ShipmentDocumentStateBLL).ValidateViewModel().IsViewModelValid);
            await page.SaveStatus();
            Assert.True(row.HasPickupStatus);
        }

        [Fact]
        public void CancelledCameraOrGalleryEndsPhotoTaking()
        {
            new ClientAssemblyInitializer().Initialize();
            var accessor = DependencyService.Get<ServiceAccessor>();
            accessor.Initialize();
            var page = (StatusPageViewModel)new PageViewModelFactory().Create(NavigationAction.Status, accessor);
            var row = NewShipment(true);
            page.OnNavigatedFrom(NavigationAction.Overview, new StatusViewModelParameter(row, ShipmentWorkflowStatusType.Pickup) { SelectedShipments = { row } }, false);

            // Both commands run as if cancelled: each must clear IsPhotoTakingInProgress again and
            // add no photo.
            page.Documents[0].TakePictureCommand.Execute(null);
            Assert.False(page.IsPhotoTakingInProgress);

            page.Documents[0].LoadPictureFromGalleryCommand.Execute(null);
            Assert.False(page.IsPhotoTakingInProgress);
            Assert.Empty(page.Documents[0].Photos);
        }

        [Fact]
        public void SignatureSetFromOutsideStaysUnderNewStrokesAndAnEmptyOneClearsThePad()
        {
            var drawn = NewPad();
            // A stroke at y=50 on a first pad gives a signature image to carry over to the second
            // pad.
            Stroke(drawn, 50);

            var pad = NewPad();
            // A signature set from outside becomes the background for new strokes, so after a
            // stroke at y=100 both lines show in the new image.
            pad.Signature = drawn.Signature;
            Stroke(pad, 100);
            Assert.True(IsInked(pad, 50));
            Assert.True(IsInked(pad, 100));

            // An empty signature wipes the pad, so after a stroke at y=150 only that line is left.
            pad.Signature = string.Empty;
            Stroke(pad, 150);
            Assert.False(IsInked(pad, 50));
            Assert.False(IsInked(pad, 100));
            Assert.True(IsInked(pad, 150));
        }

        [Fact]
        public void ExtraOrderFieldsOfAShipmentWithoutOrderNumberShowOrderNumberZero()
        {
            new ClientAssemblyInitializer().Initialize();
            var accessor = DependencyService.Get<ServiceAccessor>();
            accessor.Initialize();
            var page = (ExternalTablesViewModel)new PageViewModelFactory().Create(NavigationAction.ExternalTables, accessor);
            var row = NewShipment(true);
            row.ShipmentEntity.OrderNo = null;
            row.ShipmentContentEntity.ExternalTableData = new List<ExternalTableDataEntity>();

            page.OnNavigatedFrom(NavigationAction.Status, new StatusViewModelParameter(row, ShipmentWorkflowStatusType.Pickup), false);

            Assert.Equal(0, page.OrderNo);
        }

        private static SignaturePad NewPad()
        {
            var pad = new SignaturePad();
            pad.Initialize();
            // Laying the canvas out at 200 by 200 gives the pad a size, and the strokes and pixel
            // checks use points inside it.
            pad.FindByName<SKCanvasView>("CanvasView").Layout(new Rectangle(0, 0, 200, 200));
            return pad;
        }

        // A horizontal finger stroke across the pad at height y.
        private static void Stroke(SignaturePad pad, double y)
        {
            // Touches go straight to the pad's single TouchEffect with pointer 1: pressed at x=20,
            // moved to x=180 and released there, so x=100 lies on the line.
            var touch = pad.FindByName<Grid>("GrdCanvasContainer").Effects.OfType<TouchEffect>().Single();
            touch.OnTouchAction(pad, new TouchActionEventArgs(1, TouchActionType.Pressed, new Point(20, y), true));
            touch.OnTouchAction(pad, new TouchActionEventArgs(1, TouchActionType.Moved, new Point(180, y), true));
            touch.OnTouchAction(pad, new TouchActionEventArgs(1, TouchActionType.Released, new Point(180, y), false));
        }

        private static bool IsInked(SignaturePad pad, int y)
        {
            // Decodes the Base64 signature image and counts the pixel at x=100 on row y as ink
            // when its red channel is below 128.
            using (var bitmap = SKBitmap.Decode(Convert.FromBase64String(pad.Signature)))
                return bitmap.GetPixel(100, y).Red < 128;
        }
    }
}
