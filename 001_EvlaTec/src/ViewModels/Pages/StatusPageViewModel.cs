/*
 * Holds the input for one pickup or delivery status and turns it into a ShipmentStatusEntity per
 * shipment. OnNavigatedFrom drives the page: a new parameter resets everything through
 * LoadParameter, the signature popup returns its image, and the external tables return a flag that
 * triggers the upload. SaveStatus validates and then either detours through the external tables or
 * uploads at once, so both paths end in UploadStatusAsync. _parameter and _workflowStatus are
 * shared state from which most read-only properties derive. Until LoadParameter has run, those
 * properties give null, empty lists or Unknown.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.DataClasses;
using EvlaTec.Helpers;
using EvlaTec.Validations.ViewModelsValidation;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Pages
{
    /// <summary>
    /// Sets a pickup or delivery status for the shipments handed over in a
    /// StatusViewModelParameter: status and sub-statuses, description, user, photos per document
    /// and signature. Save validates, opens the external tables when the workflow has a template
    /// for the status, and sends one status per shipment.
    /// </summary>
    public class StatusPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Used as the signature document's name, and PhotoHelper derives its extension from it.
        /// </summary>
        private const string SIGNATURE_FILE_NAME = "Signature.png";

        /// <summary>
        /// Set only by LoadParameter.
        /// </summary>
        private StatusViewModelParameter _parameter;
        /// <summary>
        /// Supplies the offered statuses, the photo settings and the two signature flags; it may be
        /// null, and each reader then falls back to empty or false.
        /// </summary>
        private ShipmentWorkflowStatusSettingsEntity _workflowStatus;
        private ShipmentStatusViewModel _selectedShipmentStatus;
        private ObservableCollection<ShipmentStatusViewModel> _availableShipmentStatuses;
        private ObservableCollection<ShipmentStatusViewModel> _availableShipmentSubstatuses;
        private ObservableCollection<DocumentViewModel> _documents;
        private string _description = string.Empty;
        private string _user = string.Empty;
        private string _signatureBase64 = string.Empty;
        /// <summary>
        /// Starts true. UploadStatusAsync clears it while sending and sets it again only on
        /// failure, since on success the page goes back.
        /// </summary>
        private bool _isSubmitEnabled = true;

        #endregion

        #region Constructor

        public StatusPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// A plain auto-property: changing it raises no change notification.
        /// </summary>
        public bool IsPhotoTakingInProgress { get; set; }

        public ShipmentViewModel SelectedShipment => _parameter?.SelectedShipment;

        /// <summary>
        /// Never null: without a parameter, or with no list in it, this is an empty list.
        /// </summary>
        public List<ShipmentViewModel> SelectedShipments => _parameter?.SelectedShipments ?? new List<ShipmentViewModel>();

        /// <summary>
        /// With Unknown, IsPickup is false, so the delivery date, address and texts are used.
        /// </summary>
        public ShipmentWorkflowStatusType WorkflowStatusType => _parameter?.WorkflowStatusType ?? ShipmentWorkflowStatusType.Unknown;

        private bool IsPickup => WorkflowStatusType == ShipmentWorkflowStatusType.Pickup;

        public string IdentificationRow => SelectedShipment?.IdentificationRow;

        public string AddressName => IsPickup ? SelectedShipment?.LoadingAddressName : SelectedShipment?.UnloadingAddressName;

        public string ExtendedAddress => IsPickup ? SelectedShipment?.ExtendedLoadingAddress : SelectedShipment?.ExtendedUnloadingAddress;

        /// <summary>
        /// A new FormattedString is built on every read: a bold span with the date, then a span
        /// holding a space and the time. LoadParameter raises its change when the shipment changes.
        /// </summary>
        public FormattedString FormattedTitleDate
        {
            get
            {
                var title = new FormattedString();
                if (SelectedShipment != null)
                {
                    title.Spans.Add(new Span { Text = IsPickup ? SelectedShipment.FormattedPickupDate : SelectedShipment.FormattedDeliveryDate, FontAttributes = FontAttributes.Bold });
                    title.Spans.Add(new Span { Text = " " + (IsPickup ? SelectedShipment.FormattedPickupTime : SelectedShipment.FormattedDeliveryTime).ToString() });
                }

                return title;
            }
        }

        /// <summary>
        /// Caption of the save button: the name of the status type being set.
        /// </summary>
        public string CreateStatusText => ServiceAccessor.LocalizationManager.DynamicResourceLoader[IsPickup ? "PickupStatusText" : "DeliveryStatusText"];

        public ObservableCollection<ShipmentStatusViewModel> AvailableShipmentStatuses
        {
            get { return _availableShipmentStatuses; }
            set
            {
                _availableShipmentStatuses = value;
                OnPropertyChanged(nameof(AvailableShipmentStatuses));
            }
        }

        /// <summary>
        /// Choosing a status offers its additional statuses as switches.
        /// </summary>
        public ShipmentStatusViewModel SelectedShipmentStatus
        {
            get { return _selectedShipmentStatus; }
            set
            {
                _selectedShipmentStatus = value;
                OnPropertyChanged(nameof(SelectedShipmentStatus));

                // Rebuilt on every selection, so switches from a previous status are dropped. A
                // null selection, or a status without additional texts, gives an empty list.
                AvailableShipmentSubstatuses = new ObservableCollection<ShipmentStatusViewModel>(
                    (value?.StatusEntity?.AdditionalStatusTexts ?? new List<ShipmentWorkflowStatusEntity>()).Select(p => new ShipmentStatusViewModel(p)));
            }
        }

        public ObservableCollection<ShipmentStatusViewModel> AvailableShipmentSubstatuses
        {
            get { return _availableShipmentSubstatuses; }
            set
            {
                _availableShipmentSubstatuses = value;
                OnPropertyChanged(nameof(AvailableShipmentSubstatuses));
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string User
        {
            get { return _user; }
            set
            {
                _user = value;
                OnPropertyChanged(nameof(User));
            }
        }

        public ObservableCollection<DocumentViewModel> Documents
        {
            get { return _documents; }
            set
            {
                _documents = value;
                OnPropertyChanged(nameof(Documents));
                // IsPhotoAddingEnabled is computed from Documents, so it is re-raised with it.
                OnPropertyChanged(nameof(IsPhotoAddingEnabled));
            }
        }

        /// <summary>
        /// The photo card shows only when the workflow status asks for documents; only then are
        /// the photos validated.
        /// </summary>
        public bool IsPhotoAddingEnabled => Documents != null && Documents.Count > 0;

        public bool IsPhotoValidationEnabled => IsPhotoAddingEnabled;

        /// <summary>
        /// False until a workflow status is loaded; the same holds for
        /// IsSignatureRequiredBySettings.
        /// </summary>
        public bool IsSignatureEnabled => _workflowStatus?.IsSignatureEnabled ?? false;

        public bool IsSignatureRequiredBySettings => _workflowStatus?.IsSignatureRequired ?? false;

        public string SignatureBase64
        {
            get { return _signatureBase64; }
            set
            {
                _signatureBase64 = value;
                OnPropertyChanged(nameof(SignatureBase64));
            }
        }

        public bool IsSubmitEnabled
        {
            get { return _isSubmitEnabled; }
            set
            {
                _isSubmitEnabled = value;
                OnPropertyChanged(nameof(IsSubmitEnabled));
            }
        }

        public ICommand SaveStatusCommand { get; private set; }

        /// <summary>
        /// Opens the signature editor with the current signature; its result comes back through
        /// OnNavigatedFrom.
        /// </summary>
        public ICommand SetSingatureVisibilityCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// A StatusViewModelParameter starts a new status, a string is the signature from the
        /// editor, and a back navigation with true comes from saved external tables.
        /// </summary>
        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction = false)
        {
            // The base handling runs before any argument is looked at.
            base.OnNavigatedFrom(previousAction, argument, isBackAction);

            if (argument is StatusViewModelParameter parameter)
            {
                LoadParameter(parameter);
            }
            else if (previousAction == NavigationAction.Popup && argument is string signature)
            {
                SignatureBase64 = signature;
            }
            else if (isBackAction && argument is bool && (bool)argument)
            {
                // UploadStatus is async void, so this method returns before the upload finishes.
                UploadStatus();
            }
        }

        /// <summary>
        /// Validates the page first; a template for the chosen status and workflow sends the driver
        /// to the external tables, which come back with true and then upload.
        /// </summary>
        public async Task SaveStatus()
        {
            // The validator is given this view model and the document state BLL.
            var validationResult = new StatusViewModelValidator(this, ServiceAccessor.ShipmentDocumentStateBLL).ValidateViewModel();

            if (!validationResult.IsViewModelValid)
            {
                await ServiceAccessor.DialogManager.DisplayAlert(CurrentAction, validationResult.ValidationMessage);
                return;
            }

            // Precondition: after validation passes, this code expects SelectedShipmentStatus and
            // SelectedShipment to be set.
            var statusId = SelectedShipmentStatus.StatusEntity.OrderStatusTextId;

            // The template is looked up by status id and the shipment's workflow id. The Set call
            // then stores that pair in TemplateManager for the external tables page.
            if (ServiceAccessor.TemplateManager.GetExternalTablesTemplate(statusId, SelectedShipment.WorkflowId) != null)
            {
                ServiceAccessor.TemplateManager.SetExternalTablesTemplate(statusId, SelectedShipment.WorkflowId);

                // The parameter carries the status id and all selected shipments into the external
                // tables flow.
                var parameter = new StatusViewModelParameter(SelectedShipment, WorkflowStatusType)
                {
                    OrderStatusTextId = statusId,
                    SelectedShipments = SelectedShipments,
                    NavigationFlow = new NavigationFlow(NavigationAction.Status, NavigationAction.ExternalTables)
                };

                await ServiceAccessor.NavigationManager.GoToAction(NavigationAction.Status, NavigationAction.ExternalTables, parameter);
                // Nothing is uploaded here; the upload waits until the external tables page
                // navigates back with true.
                return;
            }

            await UploadStatusAsync();
        }

        private void Initialize()
        {
            // Empty collections, so bindings never see null before a parameter arrives.
            AvailableShipmentStatuses = new ObservableCollection<ShipmentStatusViewModel>();
            AvailableShipmentSubstatuses = new ObservableCollection<ShipmentStatusViewModel>();
            Documents = new ObservableCollection<DocumentViewModel>();

            SaveStatusCommand = new Command(async () => await SaveStatus());
            SetSingatureVisibilityCommand = new Command(OpenSignatureEditor);
        }

        /// <summary>
        /// Everything typed for a previous status is dropped.
        /// </summary>
        private void LoadParameter(StatusViewModelParameter parameter)
        {
            _parameter = parameter;
            // This may be null; every read below then falls back to an empty list.
            _workflowStatus = ServiceAccessor.ShipmentStatusHelper.GetWorkflowStatus(parameter.SelectedShipment, parameter.WorkflowStatusType);

            AvailableShipmentStatuses = new ObservableCollection<ShipmentStatusViewModel>(
                (_workflowStatus?.ShipmentStatusTexts ?? new List<ShipmentWorkflowStatusEntity>()).Select(p => new ShipmentStatusViewModel(p)));
            // Setting null also empties the sub-status switches through the setter.
            SelectedShipmentStatus = null;
            // One DocumentViewModel per photo setting, each given this view model.
            Documents = new ObservableCollection<DocumentViewModel>(
                (_workflowStatus?.PhotoSettings ?? new List<ShipmentWorkflowPhotoSettingsEntity>()).Select(p => new DocumentViewModel(this, p)));

            Description = string.Empty;
            User = string.Empty;
            SignatureBase64 = string.Empty;
            IsPhotoTakingInProgress = false;
            IsSubmitEnabled = true;
            // Until an upload succeeds, going back passes false.
            NextActionArgument = false;

            ToolbarViewModel.DynamicTitle = CreateStatusText;

            // These properties are computed from _parameter and _workflowStatus and have no
            // setters, so their changes are raised here by hand.
            OnPropertyChanged(nameof(IdentificationRow));
            OnPropertyChanged(nameof(FormattedTitleDate));
            OnPropertyChanged(nameof(AddressName));
            OnPropertyChanged(nameof(ExtendedAddress));
            OnPropertyChanged(nameof(CreateStatusText));
            OnPropertyChanged(nameof(IsSignatureEnabled));
            OnPropertyChanged(nameof(IsSignatureRequiredBySettings));
        }

        private async void OpenSignatureEditor()
        {
            // The current signature is passed in so it can be edited, and CurrentAction is where
            // the popup returns.
            await ServiceAccessor.NavigationManager.GoToPopupAction(PopupNavigationAction.SignatureEditor, SignatureBase64, CurrentAction);
        }

        /// <summary>
        /// Wraps the awaitable upload for the synchronous OnNavigatedFrom.
        /// </summary>
        private async void UploadStatus()
        {
            await UploadStatusAsync();
        }

        /// <summary>
        /// One status per selected shipment and for the shipment the page was opened for, marked
        /// on the row before it is sent. The page then goes back with true, so the list reloads.
        /// </summary>
        private async Task UploadStatusAsync()
        {
            IsBusy = true;
            IsSubmitEnabled = false;

            try
            {
                // Null entries are dropped, and the page's own shipment is added if it is not
                // already there. Opened for A with {A, B} selected, this sends to A and B; opened
                // for C, it sends to A, B and C.
                var shipments = SelectedShipments.Where(p => p != null).ToList();
                if (!shipments.Contains(SelectedShipment))
                {
                    shipments.Add(SelectedShipment);
                }

                foreach (var shipment in shipments)
                {
                    var status = CreateStatusEntity(shipment);

                    if (IsPickup)
                    {
                        shipment.HasPickupStatus = true;
                    }
                    else
                    {
                        shipment.HasDeliveryStatus = true;
                    }

                    // Inserts run one after another. An exception stops the loop, leaves the
                    // statuses already inserted in place, and lands in the catch.
                    await ServiceAccessor.StatusBLL.InsertAsync(shipment.ShipmentEntity, status);
                }

                NextActionArgument = true;
                // Runs only when every insert succeeded.
                GoBack();
            }
            catch (Exception ex)
            {
                ServiceAccessor.EventLogger.Error(ex, nameof(StatusPageViewModel));
                // Only logged, with no alert; the page stays open so the user can submit again.
                IsSubmitEnabled = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private ShipmentStatusEntity CreateStatusEntity(ShipmentViewModel shipment)
        {
            // One timestamp supplies the status date, the status time and the geo position date.
            DateTime dateTime = DateTime.Now;

            var entity = new ShipmentStatusEntity();
            entity.OrderInternalNo = shipment.OrderInternalNo;
            // A null order number is stored as 0.
            entity.OrderNo = shipment.ShipmentEntity.OrderNo ?? 0;
            entity.TourNo = shipment.ShipmentEntity.TourNo;
            entity.StationId = shipment.StationId;
            // Every shipment gets the same chosen status and the same sub-statuses.
            entity.OrderStatusId = SelectedShipmentStatus.StatusEntity.OrderStatusTextId;
            // Only the sub-statuses switched on are sent.
            entity.AdditionalOrderStatusIds = AvailableShipmentSubstatuses.Where(p => p.IsSelected).Select(p => p.StatusEntity.OrderStatusTextId).ToList();
            entity.Text = Description;
            entity.Receipt = User ?? string.Empty;
            entity.StatusDate = dateTime.Date;
            entity.StatusTime = dateTime;
            entity.GeoPosDate = dateTime;
            entity.StatusType = WorkflowStatusType;
            entity.ExternalOrderFields = shipment.ShipmentContentEntity?.ExtOrderFields;

            // The photos of all documents are flattened into one list, each keeping its document
            // type. Two documents with 2 and 1 photos give 3 entries.
            entity.PhotoDocuments = Documents.SelectMany(p => p.Photos).Select(p => new ShipmentStatusDocumentEntity
            {
                FileName = p.Name,
                FileExtension = ServiceAccessor.PhotoHelper.GetPhotoExtensionByName(p.Name),
                DMSDocTypeId = p.DocTypeId,
                ImageData = p.PhotoBase64
            }).ToList();

            // Without a signature, the entity gets no signature document.
            if (!SignatureBase64.IsNullOrEmpty())
            {
                entity.SignatureStatusDocumentEntity = new ShipmentStatusDocumentEntity
                {
                    FileName = SIGNATURE_FILE_NAME,
                    FileExtension = ServiceAccessor.PhotoHelper.GetPhotoExtensionByName(SIGNATURE_FILE_NAME),
                    ImageData = SignatureBase64
                };
            }

            return entity;
        }

        #endregion
    }
}
