/*
 * Abstract base for tour overview screens. It holds the current tour number, tour name and truck
 * and trailer plates as bindable properties, and leaves loading, QR code handling, clearing and
 * plate propagation to subclasses. EnableCachingIndicators and OnTourLoadingCompleted mark the
 * start and end of a load: the first sets the busy and caching flags, and the second clears them,
 * caches the tour name and may open the plate editor popup. OnNavigatedFrom restores the cached
 * name and tour number, then applies edited plates or reloads depending on where navigation came
 * from. Route notifications are checked each time the view appears and can replace the current
 * tour after a user prompt.
 */
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Constants;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.DataAccess;
using EvlaTec.DataClasses;
using EvlaTec.Core.Interfaces.Models;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.Tour;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Interfaces.ViewModels;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvlaTec.Core.Models.Entities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Base
{
    public abstract class OverviewPageViewModelBase : ViewModelBase, INotificationHandler, IClearable, IShipmentViewModelParent
    {
        #region Private members

        #region refresh on mobile
        /// <summary>
        /// While true, IsTourValid returns false, so IsLoadingEnabled turns off loading.
        /// EnableCachingIndicators sets it, and OnTourLoadingCompleted, ResetData and
        /// DisplayErrorMessage clear it.
        /// </summary>
        protected bool _isCachingInProgress;

        protected bool _isRefreshing;

        #endregion

        /// <summary>
        /// _tourName is what is shown now; _cachedTourName is captured when a load completes and
        /// restored by OnNavigatedFrom, which falls back to the localized "TourText" when it is
        /// empty.
        /// </summary>
        protected string _tourName = string.Empty;
        protected string _cachedTourName = string.Empty;
        protected string _truckLicensePlate;
        protected string _trailerLicensePlate;
        protected int? _tourNo;
        protected int _tourInternalNumber;

        /// <summary>
        /// Taken from the loaded shipment's workflow VerifyLicensePlates flag in
        /// OnTourLoadingCompleted.
        /// </summary>
        protected bool _isLicensePlateValidationRequired;

        #endregion

        #region Constructor     

        /// <summary>
        /// Initialize is virtual and runs from this base constructor, so a subclass override
        /// executes before the subclass constructor body. The language change action is registered
        /// with the concrete runtime type and the abstract UpdateTranslations.
        /// </summary>
        public OverviewPageViewModelBase(Helpers.ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();

            DynamicResourceLoader.Instance.LanguageChangedCommand.AddAction(GetType(), UpdateTranslations);
        }

        #endregion

        #region Properties        

        public ShipmentBLL ShipmentBLL => ServiceAccessor.ShipmentBLL;

        public ITemplateManager TemplateManager => ServiceAccessor.TemplateManager;

        public INavigationManager NavigationManager => ServiceAccessor.NavigationManager;

        public abstract bool IsTourLoaded { get; }

        public abstract bool IsMultipleStations { get; }

        /// <summary>
        /// IsLoadingEnabled is computed on each read and has no backing field, so TourNo, the
        /// caching helpers and OnTourLoadingCompleted raise its change notification explicitly.
        /// </summary>
        public bool IsLoadingEnabled => IsTourValid();

        public bool IsCachingInProgress
        {
            get
            {
                return _isCachingInProgress;
            }

            set
            {
                _isCachingInProgress = value;
                OnPropertyChanged(nameof(IsCachingInProgress));
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }

            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public int TourAcknowledgeStatusId
        {
            // Read through the current web API settings on every access, not stored locally.
            get { return ServiceAccessor.WebApiBLL.CurrentWebApi.AppSpedWebApiSettingsEntity.TourAcknowledgeStatusId; }
        }

        public int TourInternalNumber
        {
            get { return _tourInternalNumber; }
            set
            {
                _tourInternalNumber = value;
                OnPropertyChanged(nameof(TourInternalNumber));
            }
        }

        public int? TourNo
        {
            get
            {
                return _tourNo;
            }
            set
            {
                // TourNo change is raised only when the value differs, but IsLoadingEnabled is
                // raised on every assignment, so setting the same number still refreshes the
                // loading state.
                if (_tourNo != value)
                {
                    _tourNo = value;
                    OnPropertyChanged(nameof(TourNo));
                }
                OnPropertyChanged(nameof(IsLoadingEnabled));
            }
        }

        public string TourName
        {
            get
            {
                return _tourName;
            }
            set
            {
                _tourName = value;
                OnPropertyChanged(nameof(TourName));
            }
        }

        public string TruckLicensePlate
        {
            get { return _truckLicensePlate; }
            set
            {
                // The equality guard suppresses redundant notifications; TourName and the bool
                // setters notify unconditionally.
                if (value != _truckLicensePlate)
                {
                    _truckLicensePlate = value;
                    OnPropertyChanged(nameof(TruckLicensePlate));
                }
            }
        }

        public string TrailerLicensePlate
        {
            get { return _trailerLicensePlate; }
            set
            {
                if (value != _trailerLicensePlate)
                {
                    _trailerLicensePlate = value;
                    OnPropertyChanged(nameof(TrailerLicensePlate));
                }
            }
        }

        public bool IsValidationForLicensePlatesRequired
        {
            get
            {
                return _isLicensePlateValidationRequired;
            }

            set
            {
                _isLicensePlateValidationRequired = value;
                OnPropertyChanged(nameof(IsValidationForLicensePlatesRequired));
            }
        }

        public ICommand LoadEntitiesCommand { get; protected set; }

        public ICommand GetQrCodeCommand { get; protected set; }
        #endregion

        #region Methods

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            // If no load has completed since ResetData, _cachedTourName is empty and the localized
            // "TourText" is shown. TourNo is then overwritten with the web API's cached tour
            // number before the navigation source is handled.
            TourName = _cachedTourName.IsNullOrEmpty() ? ServiceAccessor.LocalizationManager.DynamicResourceLoader["TourText"] : _cachedTourName;
            TourNo = ServiceAccessor.WebApiBLL.CurrentWebApi.CachedTourNo;

            switch (previousAction)
            {
                case NavigationAction.Popup:
                case NavigationAction.LicensePlateEditor:

                    // Plates returned by the editor are applied locally and pushed to the
                    // shipments through UpdateShipmentPlates before any verification mark is
                    // recorded.
                    if (argument is LicensePlaterEditorParameter parameter)
                    {
                        TruckLicensePlate = parameter.TruckLicensePlate;
                        TrailerLicensePlate = parameter.TrailerLicensePlate;

                        UpdateShipmentPlates(TruckLicensePlate, TrailerLicensePlate);

                        // The tour is marked verified only when validation is required and the
                        // editor reports IsSaved; this mark is what stops ValidateLicensePlates
                        // from reopening the popup for the same tour number.
                        if (IsValidationForLicensePlatesRequired && parameter.IsSaved)
                        {
                            if (TourNo.HasValue)
                            {
                                ServiceAccessor.TruckAndTrailerBLL.SetLicensePlateVerifiedForTourNo(TourNo.Value);
                            }
                        }
                    }     
                    break;

                case NavigationAction.PendingToursPage:

                    // The argument from the pending tours page is cast as PendingTourViewModel;
                    // its tour number replaces the current one before a reload.
                    var pendingTour = argument as PendingTourViewModel;
                    TourNo = pendingTour.TourNo;
                    LoadData();

                    break;

                default:

                    // A back navigation reloads only when the argument is a boxed true.
                    if (isBackAction && argument is bool && (bool)argument)
                    {
                        LoadData();
                    }

                    break;
            }
        }

        public void UpdateNotifications()
        {
            // Without pending route notifications nothing happens; otherwise only the newest one
            // is acted on.
            if (ServiceAccessor.NotificationManager.GetRouteNotifications().Count <= 0)
                return;

            var lastRouteNotification = ServiceAccessor.NotificationManager.GetRouteNotifications().Last();
            // If a tour number is already set, the user is asked before it is replaced; with no
            // tour the notified tour is loaded directly.
            bool isTourReplacementAcceppted = TourNo.HasValue;

            if (isTourReplacementAcceppted)
            {
                // The prompt runs on the UI thread and this method returns before the user
                // answers; declining removes all pending route notifications.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    isTourReplacementAcceppted = await ServiceAccessor.DialogManager.DisplayPromptAsync(CurrentAction, ServiceAccessor.LocalizationManager.DynamicResourceLoader["RouteAcceptMessage4"]);
                    if (isTourReplacementAcceppted)
                    {
                        UpdateData(lastRouteNotification.TourNo);
                    }
                    else
                    {
                        ServiceAccessor.NotificationManager.RemoveRouteNotifications();
                    }
                });
            }
            else
            {
                UpdateData(lastRouteNotification.TourNo);
            }
        }

        /// <summary>
        /// Returns to the no-tour state: a null TourNo disables loading, the plates are cleared and
        /// the header shows the localized "TourText".
        /// </summary>
        public void ResetData()
        {
            TourNo = null;
            IsCachingInProgress = false;

            TruckLicensePlate = string.Empty;
            TrailerLicensePlate = string.Empty;
            TourName = ServiceAccessor.LocalizationManager.DynamicResourceLoader["TourText"];
            _cachedTourName = string.Empty;

            // IsTourLoaded is abstract, so its change is raised here for bindings.
            OnPropertyChanged(nameof(IsTourLoaded));
        }

        public abstract void LoadData(bool isRefreshing = false);

        public abstract void GetQrCode(object obj);

        public abstract void Clear();

        /// <summary>
        /// Completion callback for a tour load; a null view model still clears the caching flags
        /// and re-caches the current TourName.
        /// </summary>
        public void OnTourLoadingCompleted(ShipmentViewModel shipmentViewModel)
        {
            if(shipmentViewModel!=null)
            {
                // Validation is required only when the shipment content has a workflow with
                // VerifyLicensePlates set; otherwise it is false.
                IsValidationForLicensePlatesRequired = (shipmentViewModel != null && shipmentViewModel.ShipmentContentEntity?.AppSpedWorkflowEntity != null) ? shipmentViewModel.ShipmentContentEntity.AppSpedWorkflowEntity.VerifyLicensePlates : false;
                TrailerLicensePlate = shipmentViewModel != null ? shipmentViewModel.ShipmentEntity.TrailerLicensePlate : TrailerLicensePlate;
                TruckLicensePlate = shipmentViewModel != null ? shipmentViewModel.ShipmentEntity.TruckLicensePlate : TruckLicensePlate;

                TourInternalNumber = shipmentViewModel.ShipmentEntity.TourId;
                // The previous name is kept when the shipment carries none.
                TourName = shipmentViewModel.ShipmentEntity.TourName ?? TourName;

            }
         
            _cachedTourName = TourName;

            IsCachingInProgress = false;
            IsRefreshing = false;

            // Opens the plate editor only if this tour number is not yet marked verified.
            if(IsValidationForLicensePlatesRequired)
            {
                ValidateLicensePlates();
            }

            OnPropertyChanged(nameof(IsLoadingEnabled));
            OnPropertyChanged(nameof(IsTourLoaded));
        }

        /// <summary>
        /// After the subclass load is started, all route notifications are removed, so the same
        /// notification is not offered again on the next ViewAppeared.
        /// </summary>
        public void UpdateData(int tourNo)
        {
            TourNo = tourNo;
            LoadData();
            ServiceAccessor.NotificationManager.RemoveRouteNotifications();
        }

        public abstract List<ShipmentViewModel> GetSelectedShipments(ShipmentWorkflowStatusType statusType, int? id);

        /// <summary>
        /// For example, TourNo 42 with no caching gives true; a null TourNo or a load in progress
        /// gives false.
        /// </summary>
        public bool IsTourValid()
        {
            return TourNo.HasValue && !_isCachingInProgress;
        }

        #endregion

        #region Events 

        private void LanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateTranslations();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Marks a load in progress: busy, caching (which disables loading), and the
        /// pull-to-refresh indicator when isRefreshing is true.
        /// </summary>
        protected void EnableCachingIndicators(bool isRefreshing)
        {
            IsRefreshing = isRefreshing;
            IsBusy = true;
            IsCachingInProgress = true;
            OnPropertyChanged(nameof(IsLoadingEnabled));            
        }

        /// <summary>
        /// Clears only busy; IsCachingInProgress and IsRefreshing stay set until
        /// OnTourLoadingCompleted or DisplayErrorMessage. Raising TourNo refreshes the displayed
        /// number.
        /// </summary>
        protected void DisableCachingIndicators()
        {
            IsBusy = false;
            OnPropertyChanged(nameof(TourNo));
        }

        /// <summary>
        /// A tour status is sent only for a positive acknowledge status id and when the web API has
        /// no cached tour number, or a different one. For example, status 5 with cached 12 and
        /// current 12 gives false, and cached 12 with current 13 gives true. When a cached number
        /// exists, TourNo must have a value.
        /// </summary>
        protected bool IsTourUpdateable(int tourAcknowledgeStatusId)
        {
            var isTourUpdateable = false;

            if (tourAcknowledgeStatusId > 0)
            {
                if ((ServiceAccessor.WebApiBLL.CurrentWebApi.CachedTourNo.HasValue && ServiceAccessor.WebApiBLL.CurrentWebApi.CachedTourNo.Value != TourNo.Value)
                    || !ServiceAccessor.WebApiBLL.CurrentWebApi.CachedTourNo.HasValue)
                {
                    isTourUpdateable = true;
                }
            }

            return isTourUpdateable;
        }

        /// <summary>
        /// Resets the caching flag and refreshes loading availability.
        /// </summary>
        protected async void DisplayErrorMessage(OperationResultRaport resultRaport)
        {
            IsCachingInProgress = false;
            OnPropertyChanged(nameof(IsLoadingEnabled));               
        }

        /// <summary>
        /// Tours already marked verified in TruckAndTrailerBLL are skipped. Otherwise the current
        /// plates and tour internal number go to the editor in validation mode, with CurrentAction
        /// as the return action; the result comes back through the Popup or LicensePlateEditor
        /// branch of OnNavigatedFrom.
        /// </summary>
        protected void ValidateLicensePlates()
        {
            if (TourNo.HasValue && !ServiceAccessor.TruckAndTrailerBLL.IsLicensePlateVerifiedForTourNo(TourNo.Value))
            {
                var parameter = new LicensePlaterEditorParameter();
                parameter.IsValidationEnabled = true;
                parameter.TruckLicensePlate = TruckLicensePlate;
                parameter.TrailerLicensePlate = TrailerLicensePlate;
                parameter.ReturnAction = CurrentAction;
                parameter.TourInternalNumber = TourInternalNumber;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ServiceAccessor.NavigationManager.GoToPopupAction(PopupNavigationAction.LicensePlateEditor, parameter, CurrentAction);
                });
            }

        }

        /// <summary>
        /// Inserts one acknowledge status per distinct order number, in input order, awaiting each
        /// insert. For example, overviews for orders 7, 7 and 9 insert statuses for 7 and 9 only,
        /// each stamped with the current local time and the current TourNo.
        /// </summary>
        protected async Task UpdateTourStatus(IEnumerable<ShipmentOverviewEntity> overviews, int tourAcknowledgeStatusId)
        {
            if (IsTourUpdateable(tourAcknowledgeStatusId))
            {
                var processedIds = new List<int>();

                foreach (var overview in overviews)
                {
                    // OrderInternalNo must have a value; processedIds prevents duplicate statuses
                    // for the same order.
                    if (!processedIds.Contains(overview.OrderInternalNo.Value))
                    {
                        DateTime dateTime = DateTime.Now;

                        var entity = new ShipmentStatusEntity();
                        entity.OrderInternalNo = overview.OrderInternalNo.Value;
                        entity.OrderStatusId = tourAcknowledgeStatusId;
                        // StatusDate keeps only the date part, while StatusTime and GeoPosDate
                        // keep the full timestamp.
                        entity.StatusDate = dateTime.Date;
                        entity.StatusTime = dateTime;
                        entity.GeoPosDate = dateTime;
                        entity.Receipt = string.Empty;
                        entity.TourNo = TourNo.Value;

                        await ServiceAccessor.StatusBLL.InsertAsync(overview, entity);
                        processedIds.Add(overview.OrderInternalNo.Value);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null when the lookup fails, so callers must handle missing content.
        /// </summary>
        protected ShipmentContentEntity GetDetails(int shipmentContentId)
        {
            ShipmentContentEntity shipmentContentEntity = null;

            var result = ServiceAccessor.ShipmentBLL.GetShipmentContentById(shipmentContentId, TourType.All);

            
            if (result.Success)
            {
                shipmentContentEntity = result.Result;
            }

            return shipmentContentEntity;
        }

        /// <summary>
        /// Pending route notifications are checked every time the view appears.
        /// </summary>
        protected override void ViewAppeared()
        {
            base.ViewAppeared();

            UpdateNotifications();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Initializes members that are used by class.
        /// </summary>
        protected virtual void Initialize()
        {
            // The load command always runs LoadData with isRefreshing set to true.
            LoadEntitiesCommand = new Command(body =>
            {
                LoadData(true);
            });

            GetQrCodeCommand = new Command(GetQrCode);

        }

        protected abstract void UpdateTranslations();

        protected abstract void UpdateShipmentPlates(string truckLicensePlate, string trailerLicensePlate);

        #endregion
    }
}
