/*
 * Represents one stop of a multi-station tour as a bindable item, wrapping a StationEntity and
 * building a ShipmentViewModel for each of its shipment overviews, all sharing the parent overview
 * page. The station's waypoint type decides StatusType, which selects the pickup or delivery flags
 * for HasWorkflow and HasStatus, the street and the status text. Assigning StationEntity rebuilds
 * the shipment list and refreshes the derived properties, and status changes reported by a
 * shipment re-evaluate HasStatus. SetStatusCommand applies the station's status to its shipments
 * through the first shipment view model.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Extensions;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Controls
{
    public class StationViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// The collection created in __Initialize is cleared and refilled each time StationEntity
        /// is assigned with a shipment list.
        /// </summary>
        private ObservableCollection<ShipmentViewModel> m_Shipments;
        private OverviewPageMultipleStationViewModel m_Parent;
        private StationEntity m_StationEntity;
        private string m_StatusText = string.Empty;
        private string m_Street = string.Empty;
        private string m_DateAndTimeFrom = string.Empty;
        /// <summary>
        /// Only feeds IsStatusEnabled; HasWorkflow is computed on read, so IsStatusEnabled is
        /// re-notified only when IsCached is set.
        /// </summary>
        private bool m_IsCached;
        private bool m_HasWorkflow;
        private bool m_HasStatus;

        #endregion

        #region Constructor

        public StationViewModel(StationEntity stationEntity, OverviewPageMultipleStationViewModel parent)
        {
            __Initialize(stationEntity, parent);
        }

        #endregion

        #region Properties

        public int StationNo
        {
            get
            {
                return StationEntity.StationsNo;
            }

            set
            {
                StationEntity.StationsNo = value;
                OnPropertyChanged(nameof(StationNo));
            }
        }

        public string Name
        {
            get
            {
                return StationEntity.Name1;
            }
        }

        public string Address
        {
            get
            {
                // For example, country "DE", zip "10115" and city "Berlin" give "DE-10115-Berlin";
                // null parts concatenate as empty text.
                return StationEntity.CountryCode + "-" + StationEntity.Zip + "-" + StationEntity.City;
            }
        }

        public string Street
        {
            get { return m_Street; }
            set
            {
                m_Street = value;
                OnPropertyChanged(nameof(Street));
            }
        }

        public string Distance
        {
            get
            {
                // The distance is converted to a whole number and suffixed with " KM", which is
                // not localized.
                return Convert.ToInt32(StationEntity.Distance) + " KM";
            }
        }

        public string DateAndTimeFrom
        {
            get
            {
                return m_DateAndTimeFrom;
            }
            set
            {
                m_DateAndTimeFrom = value;
                OnPropertyChanged(nameof(DateAndTimeFrom));
            }
        }

        public string StatusText
        {
            get { return m_StatusText; }
            set
            {
                m_StatusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }

        public bool IsStatusEnabled
        {
            get
            {
                // True only when the station is cached and at least one shipment has its status
                // action enabled for this station's type.
                return IsCached && HasWorkflow;
            }
        }

        public bool IsCached
        {
            get
            {
                return m_IsCached;
            }
            set
            {
                m_IsCached = value;
                OnPropertyChanged(nameof(IsCached));
                OnPropertyChanged(nameof(IsStatusEnabled));
            }
        }

        public bool HasWorkflow
        {
            get
            {
                // An empty shipment list gives false, and so does an Unknown station type.
                return Shipments.Any(s =>
                {
                    switch (StatusType)
                    {
                        case ShipmentWorkflowStatusType.Pickup:

                            return s.IsPickupEnabled;

                        case ShipmentWorkflowStatusType.Delivery:

                            return s.IsDeliveryEnabled;

                        default:

                            return false;
                    }
                });
            }
        }

        public bool HasStatus
        {
            get
            {
                return m_HasStatus;
            }
            set
            {
                m_HasStatus = value;
                OnPropertyChanged(nameof(HasStatus));
            }
        }

        public bool IsVisible
        {
            get
            {
                // Stations whose waypoint type is neither pickup nor delivery are hidden.
                return StatusType != ShipmentWorkflowStatusType.Unknown;
            }
        }

        public ILocalizationManager LocalizationManager { get; private set; }

        public ShipmentWorkflowStatusType StatusType
        {
            get
            {
                // Maps the numeric WaypointType to a workflow status type; any other value stays
                // Unknown.
                var statusType = ShipmentWorkflowStatusType.Unknown;

                if (StationEntity.WaypointType == (int)WaypointTypes.Pickup)
                    statusType = ShipmentWorkflowStatusType.Pickup;
                else if (StationEntity.WaypointType == (int)WaypointTypes.Delivery)
                    statusType = ShipmentWorkflowStatusType.Delivery;

                return statusType;
            }
        }
        public ObservableCollection<ShipmentViewModel> Shipments
        {
            get
            {
                return m_Shipments;
            }

            set
            {
                m_Shipments = value;
                OnPropertyChanged(nameof(Shipments));
            }
        }

        public StationEntity StationEntity
        {
            get
            {
                return m_StationEntity;
            }

            // The shipments are rebuilt before notifications are raised; m_Parent and Shipments
            // must already be set, because this setter uses both.
            private set
            {
                m_StationEntity = value;

                if (m_StationEntity != null && m_StationEntity.Shipments != null)
                {
                    // A null shipment list leaves the current collection unchanged.
                    __AddEntitiesAsViewModels(m_StationEntity.Shipments, m_Parent);
                }

                OnPropertyChanged(nameof(StationEntity));
                __RefreshProperties();
            }
        }

        public ICommand SetStatusCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Texts come from localized resources, so calling this again after a language change picks
        /// up the new language.
        /// </summary>
        public void UpdateStatusText()
        {
            switch (StatusType)
            {
                case ShipmentWorkflowStatusType.Unknown:
                    StatusText = string.Empty;
                    break;
                case ShipmentWorkflowStatusType.Delivery:
                    StatusText = LocalizationManager.DynamicResourceLoader["DeliveryStatusText"];
                    break;
                case ShipmentWorkflowStatusType.Pickup:
                    StatusText = LocalizationManager.DynamicResourceLoader["PickupStatusText"];
                    break;
                default:
                    StatusText = string.Empty;
                    break;
            }
        }

        public void UpdateStreet()
        {
            // The street comes from the first shipment's content; without shipments or content,
            // the previous street stays.
            var shipmentContent = Shipments.FirstOrDefault()?.ShipmentContentEntity;

            if (shipmentContent == null)
                return;

            switch (StatusType)
            {
                case ShipmentWorkflowStatusType.Unknown:
                    Street = string.Empty;
                    break;
                case ShipmentWorkflowStatusType.Delivery:
                    Street = shipmentContent.DeliveryAddressStreet;
                    break;
                case ShipmentWorkflowStatusType.Pickup:
                    Street = shipmentContent.LoadingAddressStreet;
                    break;
                default:
                    Street = string.Empty;
                    break;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Order matters: the parent and Shipments must exist before StationEntity is assigned,
        /// because its setter clears Shipments and builds view models with m_Parent. A null entity
        /// is replaced by an empty one, and IsBusy starts out true.
        /// </summary>
        private void __Initialize(StationEntity stationEntity, OverviewPageMultipleStationViewModel parent)
        {
            m_Parent = parent;
            LocalizationManager = m_Parent.ServiceAccessor.LocalizationManager;
            Shipments = new ObservableCollection<ShipmentViewModel>();

            StationEntity = stationEntity != null ? stationEntity : new StationEntity();
            SetStatusCommand = new Command(__SetStatus);

            IsBusy = true;
        }

        /// <summary>
        /// A single call on the first view model sets pickup or delivery status for all of the
        /// station's shipments; Unknown or empty stations do nothing.
        /// </summary>
        private void __SetStatus()
        {
            var viewModel = Shipments.FirstOrDefault();
            if (viewModel == null)
                return;

            switch (StatusType)
            {
                case ShipmentWorkflowStatusType.Pickup:

                    viewModel.SetStatusToPickup(Shipments.ToList());
                    break;
                case ShipmentWorkflowStatusType.Delivery:

                    viewModel.SetStatusToDelivery(Shipments.ToList());
                    break;
                default:
                  
                    break;
            }
        }

        private void __AddEntitiesAsViewModels(List<ShipmentOverviewEntity> overviews, OverviewPageMultipleStationViewModel parent)
        {
            Shipments.Clear();
            // The overview list is capped by RestrictCollectionSize for the current action before
            // view models are created. Each shipment gets the station id and reports status
            // changes back, so HasStatus follows them.
            foreach (var overview in overviews.RestrictCollectionSize(CurrentAction))
            {
                var viewModel = new ShipmentViewModel(overview, StatusType, parent)
                {
                    StationId = StationEntity.StationsId
                };

                viewModel.StatusChangedCommand.AddAction(GetType(), __StatusChanged);
                Shipments.Add(viewModel);
            }

            __SetHasStatus();
            __UpdateAdditionalFields();
        }

        /// <summary>
        /// Uses the first appointment only and leaves the previous text when the date or start time
        /// is missing. The weekday uses the current culture; a start of 8:00 and an end of 10:30
        /// end in "8:00 - 10:30", and an equal start and end show only the start.
        /// </summary>
        private void __UpdateAdditionalFields()
        {
            var appointment = StationEntity?.Appointments?.FirstOrDefault();

            if (appointment == null || !appointment.DateFrom.HasValue || !appointment.TimeFrom.HasValue)
                return;

            DateAndTimeFrom = string.Empty;
            DateAndTimeFrom = appointment.DateFrom.Value.ToString("ddd") + ", " + appointment.DateFrom.Value.ToString("dd.MM") + " " + appointment.TimeFrom.Value.ToString("H:mm");

            if (appointment.TimeTill.HasValue && appointment.TimeFrom.Value != appointment.TimeTill.Value)
            {
                DateAndTimeFrom = $"{DateAndTimeFrom} - {appointment.TimeTill.Value.ToString("H:mm")}";
            }
        }

        private void __RefreshProperties()
        {
            OnPropertyChanged(nameof(StatusType));
            OnPropertyChanged(nameof(IsVisible));
            OnPropertyChanged(nameof(StationNo));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Address));
            OnPropertyChanged(nameof(Distance));

            UpdateStatusText();

            __SetHasStatus();
        }

        /// <summary>
        /// Invoked through each shipment's StatusChangedCommand.
        /// </summary>
        private void __StatusChanged()
        {
            __SetHasStatus();
        }

        /// <summary>
        /// All over an empty list gives true, so a station without shipments counts as having its
        /// status; with an Unknown type it is false whenever any shipment exists.
        /// </summary>
        private void __SetHasStatus()
        {
            HasStatus = Shipments.All(s =>
            {
                switch (StatusType)
                {
                    case ShipmentWorkflowStatusType.Pickup:

                        return s.HasPickupStatus;

                    case ShipmentWorkflowStatusType.Delivery:

                        return s.HasDeliveryStatus;

                    default:

                        return false;
                }
            });
        }


            #endregion
        }
}
