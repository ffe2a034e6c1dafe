/*
 * Checks a status page view model for a selected status, a required signature and, when photo
 * validation is enabled, each document's photos, then combines the results into a ValidationResult
 * with a localized message. ValidateViewModel runs the signature, status and document checks in
 * that order. It stores each outcome in fields that GenerateValidationMessage later reads, so the
 * message reflects the most recent run. Documents whose stored state matches the selected
 * shipment's order number are not checked.
 */
using System.Collections.Generic;
using System.Text;

using EvlaTec.ViewModels.Pages;

using EvlaTec.Core.BLL.Shipment;

using EvlaTec.Localizations;
using System.Linq;

namespace EvlaTec.Validations.ViewModelsValidation
{
    public class StatusViewModelValidator
    {
        StatusPageViewModel
        _viewModel;

        ShipmentDocumentStateBLL
        _shipmentDocumentStateBLL;

        List<string>
        _invalidDocuments;

        /// <summary>
        /// Starts true and changes only when the signature is both enabled and required by
        /// settings; otherwise it keeps whatever value the previous run left.
        /// </summary>
        bool
        _isSignatureValid = true;

        /// <summary>
        /// Starts true. Each ValidateStatus sets it to whether a status is selected.
        /// </summary>
        bool
        _IsStatusValid = true;

        public StatusViewModelValidator(StatusPageViewModel viewModel, ShipmentDocumentStateBLL documentStateBLL)
        {
            _viewModel = viewModel;
            _shipmentDocumentStateBLL = documentStateBLL;
            _invalidDocuments = new List<string>();
        }

        /// <summary>
        /// Returns the list from the last ValidateViewModel call. It is empty before any run and
        /// whenever photo validation is disabled.
        /// </summary>
        public List<string> InvalidDocuments
        {
            get
            {
                return _invalidDocuments;
            }
        }

        public bool IsStatusValid => _IsStatusValid;

        public bool IsSignatureValid
        {
            get
            {
                return _isSignatureValid;
            }
        }

        public ValidationResult ValidateViewModel()
        {
            ValidationResult result = null;

            ValidateSignature();

            ValidateStatus();

            // The field is given a new list rather than cleared, so a list a caller took earlier
            // from InvalidDocuments keeps its old contents.
            _invalidDocuments = _viewModel.IsPhotoValidationEnabled ? ValidateDocuments() : new List<string>();

            if(_invalidDocuments.Count == 0 && _isSignatureValid == true && _IsStatusValid == true)
            {
                result = new ValidationResult(true, string.Empty);
            }
            else
            {
                result = new ValidationResult(false, GenerateValidationMessage(_invalidDocuments));
            }

            return result;
        }

        /// <summary>
        /// Returns one line per failing document and leaves the _invalidDocuments field untouched.
        /// For example, a document named Doc that requires a photo and has RequiredPhotoCount 2 but
        /// no photos gets "- Doc: " followed by the photo-required text and then the exact-count
        /// text with 2.
        /// </summary>
        public List<string> ValidateDocuments()
        {
            List<string>
            invalidDocuments = new List<string>();

            foreach (var document in _viewModel.Documents)
            {
                var documentState = this._shipmentDocumentStateBLL.GetDocumentState(document.DocTypeId);

                var internalNo = _viewModel.SelectedShipment.OrderInternalNo;
                // A missing state, or a state recorded for a different order number, means the
                // document still has to be checked.
                if (documentState == null || documentState.OrderInternalNo != internalNo)
                {
                    var invalidDocument = $"- {document.Name}: ";

                    var firstPart = invalidDocument;

                    if (document.IsPhotoRequired && document.Photos.Count() == 0)
                    {
                        invalidDocument += AppSpedResources.StatusValidationMessagePhotoRequiredText;
                    }

                    // A null RequiredPhotoCount sets no exact count; with 3 required and 2 photos,
                    // this check fails.
                    if (document.RequiredPhotoCount != null && document.RequiredPhotoCount != document.Photos.Count())
                    {
                        invalidDocument += $"{AppSpedResources.StatusValidationMessageExactPhotoCountIsRequiredText} {document.RequiredPhotoCount}";
                    }

                    // A line is reported only if some message text was appended after the "- Name:
                    // " prefix.
                    if (invalidDocument.Equals(firstPart) == false)
                    {
                        invalidDocuments.Add(invalidDocument);
                    }
                }
            }

            return invalidDocuments;
        }

        public bool ValidateSignature()
        {
            if (_viewModel.IsSignatureEnabled && _viewModel.IsSignatureRequiredBySettings)
            {
                // Signature data that is null or empty fails.
                this._isSignatureValid = (_viewModel.SignatureBase64 != null && _viewModel.SignatureBase64 != string.Empty);
            }

            return this._isSignatureValid;
        }
        
        public bool ValidateStatus()
        {
            _IsStatusValid = _viewModel.SelectedShipmentStatus != null;

            return _IsStatusValid;
        }

        /// <summary>
        /// Builds the main message and two line breaks, then one line each for a missing status, a
        /// missing signature and every invalid document. It adds document lines only when the
        /// stored _invalidDocuments has entries, even though the lines themselves come from the
        /// argument.
        /// </summary>
        public string GenerateValidationMessage(List<string> invalidDocuments)
        {
            StringBuilder validationMessageBuilder = new StringBuilder();

            AddValidationMainMessage(validationMessageBuilder);

            if (!_IsStatusValid)
                AddStatusNotSelectedMessage(validationMessageBuilder);

            if (!_isSignatureValid)
                AddSignatureNotValidMessage(validationMessageBuilder);

            if (_invalidDocuments.Count > 0)
                AddDocumentNotValidMessages(validationMessageBuilder, invalidDocuments);

            return validationMessageBuilder.ToString();
        }

        private void AddValidationMainMessage(StringBuilder validationMessageBuilder)
        {
            validationMessageBuilder.Append(AppSpedResources.StatusValidationMainMessageText);
            validationMessageBuilder.AppendLine();
            validationMessageBuilder.AppendLine();
        }

        private void AddStatusNotSelectedMessage(StringBuilder validationMessageBuilder)
        {
            validationMessageBuilder.Append(AppSpedResources.StatusValidationMessageStatusNotSelected);
            validationMessageBuilder.AppendLine();
        }
        private void AddSignatureNotValidMessage(StringBuilder validationMessageBuilder)
        {
            validationMessageBuilder.Append(AppSpedResources.StatusValidationMessageSignatureRequredText);
            validationMessageBuilder.AppendLine();
        }
        private void AddDocumentNotValidMessages(StringBuilder validationMessageBuilder, List<string> invalidDocuments)
        {
            foreach (var invalidDocument in invalidDocuments)
            {
                validationMessageBuilder.Append(invalidDocument);
                validationMessageBuilder.AppendLine();
            }
        }
    }

    /// <summary>
    /// Pairs the overall outcome with its message. ValidateViewModel gives an empty message when
    /// the model is valid.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(bool isViewModelValid, string validationMessage)
        {
            IsViewModelValid = isViewModelValid;
            ValidationMessage = validationMessage;
        }

        public bool IsViewModelValid
        {
            get;
            set;
        }

        public string ValidationMessage
        {
            get;
            set;
        }
    }


}
