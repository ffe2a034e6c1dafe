/*
 * Wraps one shipment overview entity for a list row and turns its fields into display texts: the
 * identification line, the addresses, the dates and the time windows. The pickup, delivery and
 * details buttons are enabled only after the parent marks the shipment as cached and supplies its
 * content with workflow status settings. A status button asks the parent for the selected
 * shipments at the matching address and opens the status page for them. Setting the pickup or
 * delivery flag writes it into the entity and then runs the registered StatusChangedCommand
 * actions.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.DataClasses;
using EvlaTec.Interfaces.ViewModels;
using EvlaTec.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Controls
{
    /// <summary>
    /// One shipment row: the overview from the tour list plus its content once it is cached. The
    /// status buttons open the status page for this shipment and the ones its parent selects.
    /// </summary>
    public class ShipmentViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Supplies the NavigationManager and the list of selected shipments. It is used by every
        /// command and must be non-null when a button is pressed.
        /// </summary>
        private IShipmentViewModelParent _parent;
        private ShipmentContentEntity _shipmentContentEntity;
        /// <summary>
        /// Fixed when the object is built; the two-argument constructor passes Unknown, and then
        /// HasStatus is always false.
        /// </summary>
        private ShipmentWorkflowStatusType _stationStatusType;
        private bool _isShipmentCached;

        #endregion

        #region Constructors

        /// <summary>
        /// Used for rows that are not listed under a station; see HasStatus for what Unknown means
        /// there.
        /// </summary>
        public ShipmentViewModel(ShipmentOverviewEntity shipmentEntity, IShipmentViewModelParent parent)
            : this(shipmentEntity, ShipmentWorkflowStatusType.Unknown, parent)
        {
        }

        public ShipmentViewModel(ShipmentOverviewEntity shipmentEntity, ShipmentWorkflowStatusType stationStatusType, IShipmentViewModelParent parent)
        {
            ShipmentEntity = shipmentEntity;
            _stationStatusType = stationStatusType;
            _parent = parent;

            StatusChangedCommand = new ActionCollection();
            OpenDetailsCommand = new Command(OpenDetails);
            // The lambdas ask the parent for the selection when the button is pressed, not when
            // the object is built. Pickup groups by LoadingAddressId and delivery by
            // UnloadingAddressId.
            SetStatusToPickupCommand = new Command(() => SetStatusToPickup(_parent.GetSelectedShipments(ShipmentWorkflowStatusType.Pickup, ShipmentEntity.LoadingAddressId)));
            SetStatusToDeliveryCommand = new Command(() => SetStatusToDelivery(_parent.GetSelectedShipments(ShipmentWorkflowStatusType.Delivery, ShipmentEntity.UnloadingAddressId)));

            // Busy until the parent reports the content as cached or caching ends.
            IsBusy = shipmentEntity != null;
        }

        #endregion

        #region Properties

        public ShipmentOverviewEntity ShipmentEntity { get; private set; }

        public ShipmentContentEntity ShipmentContentEntity
        {
            get { return _shipmentContentEntity; }
            set
            {
                // The enabled flags depend on this content's workflow settings, so they are raised
                // again with it.
                _shipmentContentEntity = value;
                OnPropertyChanged(nameof(ShipmentContentEntity));
                RefreshEnabledProperties();
            }
        }

        public bool IsShipmentCached
        {
            get { return _isShipmentCached; }
            set
            {
                // All three enabled flags also need this flag, so they are raised again whenever
                // it is set.
                _isShipmentCached = value;
                OnPropertyChanged(nameof(IsShipmentCached));
                RefreshEnabledProperties();
            }
        }

        public int StationId { get; set; }

        /// <summary>
        /// Actions run after a status of this shipment was saved.
        /// </summary>
        public ActionCollection StatusChangedCommand { get; private set; }

        public ICommand OpenDetailsCommand { get; private set; }
        public ICommand SetStatusToPickupCommand { get; private set; }
        public ICommand SetStatusToDeliveryCommand { get; private set; }

        /// <summary>
        /// A status button is enabled once the content is cached and its workflow has an active
        /// setting for that status type.
        /// </summary>
        public bool IsPickupEnabled => IsShipmentCached && IsWorkflowStatusActive(ShipmentWorkflowStatusType.Pickup);
        public bool IsDeliveryEnabled => IsShipmentCached && IsWorkflowStatusActive(ShipmentWorkflowStatusType.Delivery);
        public bool IsDetailsEnabled => IsShipmentCached && ShipmentContentEntity != null;

        public bool HasPickupStatus
        {
            get { return ShipmentEntity?.HasPickupStatus ?? false; }
            set
            {
                // Unlike the getter, the setter requires a non-null ShipmentEntity. It raises the
                // change and runs the actions even when the value stays the same.
                ShipmentEntity.HasPickupStatus = value;
                OnPropertyChanged(nameof(HasPickupStatus));
                OnStatusChanged();
            }
        }

        public bool HasDeliveryStatus
        {
            get { return ShipmentEntity?.HasDeliveryStatus ?? false; }
            set
            {
                // Like the pickup setter, this writes straight into the entity and raises
                // HasStatus through OnStatusChanged.
                ShipmentEntity.HasDeliveryStatus = value;
                OnPropertyChanged(nameof(HasDeliveryStatus));
                OnStatusChanged();
            }
        }

        /// <summary>
        /// Status of the type of the station this shipment is listed under.
        /// </summary>
        public bool HasStatus => _stationStatusType == ShipmentWorkflowStatusType.Pickup ? HasPickupStatus
            : _stationStatusType == ShipmentWorkflowStatusType.Delivery && HasDeliveryStatus;

        public bool HasDangerousGoodsStatus => !(ShipmentEntity?.DangerousGoods).IsNullOrEmpty();

        /// <summary>
        /// Empty when either the entity or its order number is missing, so IdentificationRow never
        /// joins a null here.
        /// </summary>
        public string DisplayedOrderNumber => ShipmentEntity?.OrderNo?.ToString() ?? string.Empty;

        /// <summary>
        /// Order, reference and delivery number, the empty ones left out, e.g. "4711 / R-12".
        /// </summary>
        public string IdentificationRow
        {
            get
            {
                if (ShipmentEntity == null)
                    return string.Empty;

                // Missing parts are filtered out before joining. With no order, reference or
                // delivery number the result is "", and with only a delivery number "D-7" it is
                // "D-7", with no separator.
                return string.Join(" / ", new[] { DisplayedOrderNumber, ShipmentEntity.ReferenceNo, ShipmentEntity.DeliveryNo }.Where(p => !p.IsNullOrEmpty()));
            }
        }

        public string LoadingAddressName => ShipmentEntity?.LoadingAddressName;
        public string UnloadingAddressName => ShipmentEntity?.UnloadingAddressName;

        /// <summary>
        /// Example: "DE", "10115" and "Berlin" give "DE-10115 Berlin". Null parts become empty but
        /// the dash stays, so three nulls give "- ".
        /// </summary>
        public string ExtendedLoadingAddress => ShipmentEntity == null ? string.Empty : GetExtendedAddress(ShipmentEntity.LoadingCountryCode, ShipmentEntity.LoadingZipCode, ShipmentEntity.LoadingCity);
        public string ExtendedUnloadingAddress => ShipmentEntity == null ? string.Empty : GetExtendedAddress(ShipmentEntity.UnloadingCountryCode, ShipmentEntity.UnloadingZipCode, ShipmentEntity.UnloadingCity);

        /// <summary>
        /// The day of the week is abbreviated in the current culture, followed by day.month.year. A
        /// missing date gives "".
        /// </summary>
        public string FormattedPickupDate => GetDateText(ShipmentEntity?.PickupDateFrom);
        public string FormattedDeliveryDate => GetDateText(ShipmentEntity?.DeliveryDateFrom);

        /// <summary>
        /// The time text is empty when the start time is missing, even if an end time is set.
        /// </summary>
        public FormattedString FormattedPickupTime => GetTimeText(ShipmentEntity?.PickupTimeFrom, ShipmentEntity?.PickupTimeTill);
        public FormattedString FormattedDeliveryTime => GetTimeText(ShipmentEntity?.DeliveryTimeFrom, ShipmentEntity?.DeliveryTimeTill);

        public FormattedString FormattedTitleDeliveryDate
        {
            get
            {
                var title = new FormattedString();
                title.Spans.Add(new Span { Text = FormattedDeliveryDate, FontAttributes = FontAttributes.Bold });
                // The time is flattened to plain text and appended after a space, so only the date
                // is bold. With no time the title ends in a trailing space.
                title.Spans.Add(new Span { Text = " " + FormattedDeliveryTime.ToString() });
                return title;
            }
        }

        public string TruckLicensePlate => ShipmentEntity?.TruckLicensePlate;
        public string TrailerLicensePlate => ShipmentEntity?.TrailerLicensePlate;
        public int? TourNo => ShipmentEntity?.TourNo;
        /// <summary>
        /// 0 stands for a missing entity here and in OrderInternalNo.
        /// </summary>
        public int TourInternalNumber => ShipmentEntity?.TourId ?? 0;
        public int OrderInternalNo => ShipmentEntity?.OrderInternalNo ?? 0;
        /// <summary>
        /// 0 until the content, with its workflow, has been set.
        /// </summary>
        public int WorkflowId => ShipmentContentEntity?.AppSpedWorkflowEntity?.WorkflowId ?? 0;

        #endregion

        #region Methods

        /// <summary>
        /// Public, so a caller can pass its own list; the command passes the parent's selection.
        /// </summary>
        public void SetStatusToPickup(List<ShipmentViewModel> shipments)
        {
            OpenStatusPage(ShipmentWorkflowStatusType.Pickup, shipments);
        }

        public void SetStatusToDelivery(List<ShipmentViewModel> shipments)
        {
            OpenStatusPage(ShipmentWorkflowStatusType.Delivery, shipments);
        }

        /// <summary>
        /// The date texts use the current culture (day names), so they are raised again after a
        /// language change.
        /// </summary>
        public void RefreshDateProperties()
        {
            OnPropertyChanged(nameof(FormattedTitleDeliveryDate));
            OnPropertyChanged(nameof(FormattedPickupDate));
            OnPropertyChanged(nameof(FormattedDeliveryDate));
            OnPropertyChanged(nameof(FormattedPickupTime));
            OnPropertyChanged(nameof(FormattedDeliveryTime));
        }

        /// <summary>
        /// The current action is read once and is used both for the navigation flow and for
        /// GoToAction, so the two agree. A null list becomes an empty one, so the status page
        /// always receives a list.
        /// </summary>
        private async void OpenStatusPage(ShipmentWorkflowStatusType statusType, List<ShipmentViewModel> shipments)
        {
            var currentAction = _parent.NavigationManager.CurrentAction;
            var parameter = new StatusViewModelParameter(this, statusType)
            {
                SelectedShipments = shipments ?? new List<ShipmentViewModel>(),
                NavigationFlow = new NavigationFlow(currentAction, NavigationAction.Status)
            };

            await _parent.NavigationManager.GoToAction(currentAction, NavigationAction.Status, parameter);
        }

        private async void OpenDetails()
        {
            // This view model itself is the page parameter, so the details page sees the same
            // entity and content that this row shows.
            await _parent.NavigationManager.GoToAction(_parent.NavigationManager.CurrentAction, NavigationAction.Details, this);
        }

        private bool IsWorkflowStatusActive(ShipmentWorkflowStatusType statusType)
        {
            // Only the first setting for the type counts, so later duplicates are ignored. A
            // missing content, workflow or settings list gives false.
            var statusSettings = ShipmentContentEntity?.AppSpedWorkflowEntity?.StatusSettings?.FirstOrDefault(p => p.WorkflowStatusType == statusType);

            return statusSettings != null && statusSettings.IsActive;
        }

        private void RefreshEnabledProperties()
        {
            // Raised together because each flag reads both IsShipmentCached and
            // ShipmentContentEntity.
            OnPropertyChanged(nameof(IsPickupEnabled));
            OnPropertyChanged(nameof(IsDeliveryEnabled));
            OnPropertyChanged(nameof(IsDetailsEnabled));
        }

        private void OnStatusChanged()
        {
            // HasStatus is derived from the two flags, so it is raised whenever either flag is
            // set.
            OnPropertyChanged(nameof(HasStatus));
            StatusChangedCommand.Execute();
        }

        private static string GetExtendedAddress(string countryCode, string zipCode, string city)
        {
            return $"{countryCode}-{zipCode} {city}";
        }

        private static string GetDateText(DateTime? date)
        {
            // The format ignores time of day; only the date part is shown.
            return date.HasValue ? date.Value.ToString("ddd, dd.MM.yyyy") : string.Empty;
        }

        /// <summary>
        /// "8:00 - 10:30"; the end is left out when it is missing or equals the start.
        /// </summary>
        private static FormattedString GetTimeText(DateTime? timeFrom, DateTime? timeTill)
        {
            var text = new FormattedString();

            if (timeFrom.HasValue)
            {
                var value = timeFrom.Value.ToString("H:mm");
                // "H" is the hour from 0 to 23 without a leading zero. A start and end of 8:00
                // both give "8:00", while 8:00 and 10:30 give "8:00 - 10:30".
                if (timeTill.HasValue && timeTill.Value != timeFrom.Value)
                {
                    value = $"{value} - {timeTill.Value.ToString("H:mm")}";
                }

                text.Spans.Add(new Span { Text = value });
            }

            // Without a start time the result has no spans, which shows as empty.
            return text;
        }

        #endregion
    }
}
