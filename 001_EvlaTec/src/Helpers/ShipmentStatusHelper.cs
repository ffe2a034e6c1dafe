/*
 * Builds the rich-text body of a shipment's status information alert from a workflow status's
 * settings and the shipment's content, then shows it. DisplayStatusInformations calls
 * GetStatusText for the enabled free-text fields and GetDispoStatusTexts for the configured dispo
 * entries, merges the two span lists and shows a dialog only when spans exist. GetWorkflowStatus
 * is the lookup a caller uses to get the settings entity that the display call needs.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Controls;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Helpers
{
    public class ShipmentStatusHelper
    {
        public async Task DisplayStatusInformations(ShipmentViewModel shipmentViewModel, ShipmentWorkflowStatusSettingsEntity shipmentStatusEntity)
        {
            var texts = GetStatusText(shipmentViewModel, shipmentStatusEntity.TextSettings);
            var dispoTexts = GetDispoStatusTexts(shipmentViewModel, shipmentStatusEntity);
            var messageTitle = new FormattedString();
            // The dispo spans are merged after the status spans, so free texts come first; the
            // count check below runs on the merged result, so the alert appears when either part
            // produced text.
            texts.Merge(dispoTexts);

            messageTitle.Spans.Add(new Span { Text = AppSpedResources.Information, FontAttributes = FontAttributes.Bold });
            if (texts.Spans.Count > 0)
            {
                await DependencyService.Get<IDialogManager>().DisplayAlert(messageTitle, texts);
            }
        }

        /// <summary>
        /// Returns an empty string when either argument is null. Otherwise each text type that is
        /// enabled in the settings and has non-empty content is appended in a fixed order:
        /// agreement, credit note, delivery, disposition, invoice, shipping order.
        /// </summary>
        public FormattedString GetStatusText(ShipmentViewModel shipmentViewModel, ShipmentWorkflowTextSettingsEntity textSettings)
        {
            FormattedString statusTexts = new FormattedString();

            if (textSettings != null && shipmentViewModel != null)
            {
                if (textSettings.IsAgreementTextAvailable && !shipmentViewModel.ShipmentContentEntity.AgreementText.IsNullOrEmpty())
                {
                    AddStatusText(statusTexts, shipmentViewModel.ShipmentContentEntity.AgreementText);
                }

                if (textSettings.IsCreditNoteTextAvailable && !shipmentViewModel.ShipmentContentEntity.CreditNoteText.IsNullOrEmpty())
                {
                    AddStatusText(statusTexts, shipmentViewModel.ShipmentContentEntity.CreditNoteText);
                }

                if (textSettings.IsDeliveryTextAvailable && !shipmentViewModel.ShipmentContentEntity.DeliveryText.IsNullOrEmpty())
                {
                    AddStatusText(statusTexts, shipmentViewModel.ShipmentContentEntity.DeliveryText);
                }

                if (textSettings.IsDispositionTextAvailable && !shipmentViewModel.ShipmentContentEntity.DispositionText.IsNullOrEmpty())
                {
                    AddStatusText(statusTexts, shipmentViewModel.ShipmentContentEntity.DispositionText);
                }

                if (textSettings.IsInvoiceTextAvailable && !shipmentViewModel.ShipmentContentEntity.InvoiceText.IsNullOrEmpty())
                {
                    AddStatusText(statusTexts, shipmentViewModel.ShipmentContentEntity.InvoiceText);
                }

                if (textSettings.IsShippingOrderTextAvailable && !shipmentViewModel.ShipmentContentEntity.ShippingOrderText.IsNullOrEmpty())
                {
                    AddStatusText(statusTexts, shipmentViewModel.ShipmentContentEntity.ShippingOrderText);
                }

                // The closing line break is added only when something was appended; for example,
                // two texts give four spans: the bold title, each text with its line break, then
                // this break.
                if (statusTexts.Spans.Count > 0)
                {
                    statusTexts.Spans.Add(new Span { Text = System.Environment.NewLine });
                }
            }
            return statusTexts;
        }

        /// <summary>
        /// Walks the settings in their order and, for each, takes the first dispo info of the
        /// shipment with the same symbol number. Entries with no match or an empty text are
        /// skipped, and a missing content entity or dispo list counts as no match.
        /// </summary>
        public FormattedString GetDispoStatusTexts(ShipmentViewModel shipmentViewModel, ShipmentWorkflowStatusSettingsEntity shipmentStatusEntity)
        {
            FormattedString dispoStatusTexts = new FormattedString();

            for (int i = 0; i < shipmentStatusEntity.DispoInfoSettings.Count; i++)
            {
                var workflowDispoSettings = shipmentStatusEntity.DispoInfoSettings[i];
                var dispoTextEntity = shipmentViewModel.ShipmentContentEntity?.DispoInfos?.FirstOrDefault(p => p.SymbolNo == workflowDispoSettings.SymbolNo);

                if (dispoTextEntity != null && !dispoTextEntity.Text.IsNullOrEmpty())
                {
                    dispoStatusTexts.Spans.Add(new Span { Text = $"{dispoTextEntity.Caption}{System.Environment.NewLine}", FontAttributes = FontAttributes.Bold });
                    dispoStatusTexts.Spans.Add(new Span { Text = dispoTextEntity.Text });

                    // The blank-line separator depends only on the position in the settings list,
                    // not on whether a later setting yields text; with three settings where only
                    // the first and third match, one separator is written between them.
                    if (i != shipmentStatusEntity.DispoInfoSettings.Count - 1)
                    {
                        dispoStatusTexts.Spans.Add(new Span { Text = $"{System.Environment.NewLine}{System.Environment.NewLine}" });
                    }
                }
            }
            return dispoStatusTexts;
        }

        /// <summary>
        /// Returns null when the shipment has no workflow entity, and also when no status settings
        /// entry has the requested type; the first matching entry wins.
        /// </summary>
        public ShipmentWorkflowStatusSettingsEntity GetWorkflowStatus(ShipmentViewModel shipmentViewModel, ShipmentWorkflowStatusType workflowStatusType)
        {
            if (shipmentViewModel.ShipmentContentEntity?.AppSpedWorkflowEntity == null)
            {
                return null;
            }

            return shipmentViewModel.ShipmentContentEntity.AppSpedWorkflowEntity.StatusSettings.FirstOrDefault(p => p.WorkflowStatusType == workflowStatusType);
        }

        /// <summary>
        /// The bold title with a blank line is written only before the first text, since the span
        /// count is zero only then; every text then ends in its own line break.
        /// </summary>
        private void AddStatusText(FormattedString statusTexts, string text)
        {
            if (statusTexts.Spans.Count == 0)
            {
                statusTexts.Spans.Add(new Span { Text = $"{AppSpedResources.WorkflowStatusMessagesTitleText}{System.Environment.NewLine}{System.Environment.NewLine}", FontAttributes = FontAttributes.Bold });
            }

            statusTexts.Spans.Add(new Span { Text = $"{text}{System.Environment.NewLine}" });
        }
    }
}
