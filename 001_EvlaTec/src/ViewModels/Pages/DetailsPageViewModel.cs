/*
 * Backs a shipment details page. When navigation delivers a ShipmentViewModel,
 * HandleShipmentParameter copies its plates, tour numbers and position list into bindable
 * properties and asks ShipmentStatusHelper for the delivery and pickup workflow statuses. The
 * computed flags (phone set, location shown, status text present) never notify on their own, so
 * RefreshProperties has to run after that data changes for bound views to read them again. The
 * commands route an AddressType or workflow type to the map, navigation, dialer or status dialog,
 * and each of them reads the loading or delivery fields of the current ShipmentContentEntity. A
 * return from the license plate editor or a popup updates the plates and may mark the tour
 * verified, and a language change rebuilds the package total text.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common;
using EvlaTec.Core.Models.Entities.ExecutionInfo;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.ViewModels;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;
using EvlaTec.Core.Models.Entities.XDockPosts;
using EvlaTec.DataClasses;

namespace EvlaTec.ViewModels.Pages
{
    public class DetailsPageViewModel : ViewModelBase
    {
        #region Fields

        private int _tourInternalNumber;

        private int? _tourNo;

        private string _packageUnitsTotal = string.Empty;

        /// <summary>
        /// The current shipment. Initialize puts a placeholder ShipmentViewModel here, so the
        /// computed flags and commands have an object to read before any real shipment arrives.
        /// </summary>
        private ShipmentViewModel _detailsViewModel;

        /// <summary>
        /// Coordinates are formatted with this fixed culture so the decimal separator is a dot
        /// whatever the device language. For example, 52.5 stays "52.5" and does not become "52,5"
        /// under a culture that uses a comma.
        /// </summary>
        private CultureInfo _englishCultureInfo;

        private string _truckLicensePlate = string.Empty;

        private string _trailerLicensePlate = string.Empty;

        private ObservableCollection<ShipmentTrackAndTracePositionEntity> _shipmentContentDetails;
        #endregion

        #region Constructor

        public DetailsPageViewModel(ServiceAccessor serviceAccessor)
            : base(serviceAccessor)
        {
            Initialize();
        }

        #endregion
        #region Properties
        public ShipmentViewModel DetailsViewModel
        {
            get { return _detailsViewModel; }
            set
            {
                _detailsViewModel = value;
                OnPropertyChanged(nameof(DetailsViewModel));
            }
        }        

        public ObservableCollection<ShipmentTrackAndTracePositionEntity> ShipmentContentDetails
        {
            get { return _shipmentContentDetails; }
            set
            {
                _shipmentContentDetails = value;
                OnPropertyChanged(nameof(ShipmentContentDetails));

                // Only assigning a new collection recomputes the total. Adding to or removing from
                // the existing collection does not reach this setter.
                PackageUnitsTotal = GetPackageUnitsTotal();
            }
        }

        /// <summary>
        /// These auto-properties raise no change notification. HandleShipmentParameter sets both
        /// and then calls RefreshProperties, so HasDeliveryStatusText and HasPickupStatusText are
        /// read again.
        /// </summary>
        public ShipmentWorkflowStatusSettingsEntity DeliveryWorkflowStatus { get; set; }
        public ShipmentWorkflowStatusSettingsEntity PickupWorkflowStatus { get; set; }

        /// <summary>
        /// Queried once in Initialize. The two location flags combine it with whether a coordinate
        /// exists.
        /// </summary>
        public bool IsMapProviderInstalled { get; private set; }

        public string PackageUnitsTotal
        {
            get { return _packageUnitsTotal; }
            set
            {
                _packageUnitsTotal = value;
                OnPropertyChanged(nameof(PackageUnitsTotal));
            }
        }

        public string TruckLicensePlate
        {
            get { return _truckLicensePlate; }
            set
            {
                // Setting the same plate again returns early, so bindings get no extra
                // notification.
                if (value == _truckLicensePlate) return;
                _truckLicensePlate = value;

                OnPropertyChanged(nameof(TruckLicensePlate));
            }
        }

        public string TrailerLicensePlate
        {
            get { return _trailerLicensePlate; }
            set
            {
                if (value == _trailerLicensePlate) return;
                _trailerLicensePlate = value;

                OnPropertyChanged(nameof(TrailerLicensePlate));
            }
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
            get { return _tourNo; }
            set
            {
                _tourNo = value;

                OnPropertyChanged(nameof(TourNo));
            }
        }

        /// <summary>
        /// True when either the text settings or the dispo info settings produce at least one span
        /// for the current shipment. Each branch builds the formatted text through
        /// ShipmentStatusHelper only to test it for emptiness, so every read repeats that work. The
        /// ?. operator covers a null status returned by GetWorkflowStatus.
        /// </summary>
        public bool HasDeliveryStatusText
        {
            get
            {
                return
                    (DeliveryWorkflowStatus?.TextSettings != null && !ServiceAccessor.ShipmentStatusHelper.GetStatusText(DetailsViewModel, DeliveryWorkflowStatus.TextSettings).Spans.IsEmpty()) ||
                    (DeliveryWorkflowStatus?.DispoInfoSettings != null && !ServiceAccessor.ShipmentStatusHelper.GetDispoStatusTexts(DetailsViewModel, DeliveryWorkflowStatus).Spans.IsEmpty());
            }
        }

        /// <summary>
        /// Same rule as HasDeliveryStatusText, applied to PickupWorkflowStatus.
        /// </summary>
        public bool HasPickupStatusText
        {
            get
            {
                return
                    (PickupWorkflowStatus?.TextSettings != null && !ServiceAccessor.ShipmentStatusHelper.GetStatusText(DetailsViewModel, PickupWorkflowStatus.TextSettings).Spans.IsEmpty()) ||
                    (PickupWorkflowStatus?.DispoInfoSettings != null && !ServiceAccessor.ShipmentStatusHelper.GetDispoStatusTexts(DetailsViewModel, PickupWorkflowStatus).Spans.IsEmpty());
            }
        }

        public bool IsDeliveryPhoneSet
        {
            get
            {
                // These null guards let bindings evaluate the property before a shipment with
                // content has arrived.
                if (DetailsViewModel == null || DetailsViewModel.ShipmentContentEntity == null)
                {
                    return false;
                }

                return !DetailsViewModel.ShipmentContentEntity.DeliveryAddressPhone.IsNullOrEmpty();
            }
        }

        public bool IsPickupPhoneSet
        {
            get
            {
                if (DetailsViewModel == null || DetailsViewModel.ShipmentContentEntity == null)
                {
                    return false;
                }

                return !DetailsViewModel.ShipmentContentEntity.LoadingAddressPhone.IsNullOrEmpty();
            }
        }

        public bool IsLocationDisplayingEnabledForDelivery
        {
            // Needs both a delivery coordinate and an installed map provider. A shipment with
            // coordinates on a device without a provider therefore offers no location option.
            get { return GetCoordinateFromAdressType(AddressType.Delivery) != null && IsMapProviderInstalled; }
        }

        public bool IsLocationDisplayingEnabledForPickup
        {
            get { return GetCoordinateFromAdressType(AddressType.Loading) != null && IsMapProviderInstalled; }
        }

        #endregion

        /// <summary>
        /// Runs from the constructor. It creates the commands, subscribes to language changes and
        /// sets placeholder values so the property getters work on non-null objects. Assigning the
        /// empty ShipmentContentDetails here also fills PackageUnitsTotal with the bare localized
        /// label, because the sum is 0.
        /// </summary>
        public void Initialize()
        {
            OpenMapWithLocationCommand = new Command<AddressType>((parameter) =>
            {
                OpenMapWithLocation(parameter);
            });

            OpenPhoneDialerCommand = new Command<AddressType>((parameter) =>
            {
                OpenPhoneDialer(parameter);
            });

            OpenStatusMessagesCommand = new Command<ShipmentWorkflowStatusType>((parameter) =>
            {
                OpenStatusMessages(parameter);
            });

            StartNavigatingToCurrentLocationCommand = new Command<AddressType>((parameter) =>
            {
                StartNavigatingWithCurrentLocation(parameter);
            });

            // Event subscribing
            DynamicResourceLoader.Instance.LanguageChangedCommand.AddAction(GetType(), LanguageChanged);

            // Property initializing
            IsMapProviderInstalled = ServiceAccessor.SharingHelper.IsMapProviderInstalled();
            DetailsViewModel = new ShipmentViewModel(null, null);
            DeliveryWorkflowStatus = new ShipmentWorkflowStatusSettingsEntity();
            PickupWorkflowStatus = new ShipmentWorkflowStatusSettingsEntity();
            ShipmentContentDetails = new ObservableCollection<ShipmentTrackAndTracePositionEntity>();

            _englishCultureInfo = new CultureInfo("en-US");
        }

        /// <summary>
        /// The computed flags have no backing fields and otherwise never notify. Call this after
        /// DetailsViewModel or the workflow statuses change.
        /// </summary>
        public void RefreshProperties()
        {
            OnPropertyChanged(nameof(IsLocationDisplayingEnabledForDelivery));
            OnPropertyChanged(nameof(IsLocationDisplayingEnabledForPickup));
            OnPropertyChanged(nameof(IsDeliveryPhoneSet));
            OnPropertyChanged(nameof(IsPickupPhoneSet));
            OnPropertyChanged(nameof(HasDeliveryStatusText));
            OnPropertyChanged(nameof(HasPickupStatusText));
        }

        /// <summary>
        /// Only raises the computed flags again. No stored value is cleared.
        /// </summary>
        public void ResetProperties()
        {
            RefreshProperties();
        }

        /// <summary>
        /// Dispatches on the argument. A ShipmentViewModel loads a new shipment, and a
        /// LicensePlaterEditorParameter coming from the plate editor or a popup updates the plates.
        /// Both cases return before back handling. Any other argument reaches HandleBackAction only
        /// on a back action.
        /// </summary>
        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            base.OnNavigatedFrom(previousAction, argument, false);
            if (argument != null)
            {
                if (argument is ShipmentViewModel)
                {
                    HandleShipmentParameter(argument as ShipmentViewModel);
                    return;
                }

                else if ((previousAction == NavigationAction.LicensePlateEditor || previousAction == NavigationAction.Popup) && argument is LicensePlaterEditorParameter parameter)
                {
                    HandleLicensePlatesValidation(parameter);
                    return;
                }
            }
            
            if (isBackAction)
            {
                HandleBackAction(argument);
            }
        }

        /// <summary>
        /// The order matters here. DetailsViewModel must be set before the statuses are looked up,
        /// and RefreshProperties must come last so the flags use the new data. Details are
        /// emptied when the shipment has none.
        /// </summary>
        private void HandleShipmentParameter(ShipmentViewModel shipmentViewModel)
        {
            DetailsViewModel = shipmentViewModel;
            TruckLicensePlate = DetailsViewModel.TruckLicensePlate;
            TrailerLicensePlate = DetailsViewModel.TrailerLicensePlate;
            TourNo = DetailsViewModel.TourNo;
            TourInternalNumber = DetailsViewModel.TourInternalNumber;

            if (DetailsViewModel.ShipmentContentEntity.Details != null)
            {
                ShipmentContentDetails =
                    new ObservableCollection<ShipmentTrackAndTracePositionEntity>(
                        DetailsViewModel.ShipmentContentEntity.Details);
            }
            else
            {
                ShipmentContentDetails = new ObservableCollection<ShipmentTrackAndTracePositionEntity>();
            }

            DeliveryWorkflowStatus = ServiceAccessor.ShipmentStatusHelper.GetWorkflowStatus(DetailsViewModel, ShipmentWorkflowStatusType.Delivery);
            PickupWorkflowStatus = ServiceAccessor.ShipmentStatusHelper.GetWorkflowStatus(DetailsViewModel, ShipmentWorkflowStatusType.Pickup);

            RefreshProperties();
        }

        /// <summary>
        /// Plates are always taken from the editor. The tour is only marked as verified when the
        /// driver saved and TourNo has a value.
        /// </summary>
        private void HandleLicensePlatesValidation(LicensePlaterEditorParameter parameter)
        {
            TruckLicensePlate = parameter.TruckLicensePlate;
            TrailerLicensePlate = parameter.TrailerLicensePlate;

            if (parameter.IsSaved && TourNo.HasValue)
            {
                ServiceAccessor.TruckAndTrailerBLL.SetLicensePlateVerifiedForTourNo(TourNo.Value);
            }
        }

        private void HandleBackAction(object argument)
        {
            // Stores the returned argument, unchanged, in NextActionArgument.
            NextActionArgument = argument;
        }

        #region Private Methods

        /// <summary>
        /// Does nothing when the selected address has no coordinate. Otherwise it passes the
        /// dot-formatted latitude and longitude, with an empty third argument, to ShareLocation.
        /// </summary>
        private void OpenMapWithLocation(AddressType addressType)
        {
            ShipmentCoordinateEntity coordinate = GetCoordinateFromAdressType(addressType);
            if(coordinate != null)
            {
                ServiceAccessor.SharingHelper.ShareLocation(coordinate.Latitude.ToString(_englishCultureInfo), coordinate.Longitude.ToString(_englishCultureInfo), string.Empty);
            }
        }

        /// <summary>
        /// Same coordinate lookup as OpenMapWithLocation, but it hands the position to
        /// OpenNavigation.
        /// </summary>
        private void StartNavigatingWithCurrentLocation(AddressType addressType)
        {
            ShipmentCoordinateEntity coordinate = GetCoordinateFromAdressType(addressType);
            if(coordinate != null)
            {
                ServiceAccessor.SharingHelper.OpenNavigation(coordinate.Latitude.ToString(_englishCultureInfo), coordinate.Longitude.ToString(_englishCultureInfo));
            }
        }

        /// <summary>
        /// Returns null for an AddressType other than Loading or Delivery, or when
        /// ShipmentContentEntity is null. DetailsViewModel itself is not null-checked, so this
        /// depends on the placeholder set in Initialize.
        /// </summary>
        private ShipmentCoordinateEntity GetCoordinateFromAdressType(AddressType addressType)
        {
            ShipmentCoordinateEntity coordinate = null;
            if (addressType == AddressType.Loading)
            {
                coordinate = DetailsViewModel.ShipmentContentEntity?.LoadingAddressCoordinate;
            }
            else if (addressType == AddressType.Delivery)
            {
                coordinate = DetailsViewModel.ShipmentContentEntity?.DeliveryAddressCoordinate;
            }

            return coordinate;
        }

        /// <summary>
        /// Builds a tel: URI from the chosen address's phone number and strips the spaces. For
        /// example, "+1 555 0100" becomes "tel:+15550100". Any other AddressType leaves just
        /// "tel:".
        /// </summary>
        private void OpenPhoneDialer(AddressType addressType)
        {
            string uri = "tel:";
            if (addressType == AddressType.Loading)
            {
                uri += DetailsViewModel.ShipmentContentEntity.LoadingAddressPhone;
            }
            else if (addressType == AddressType.Delivery)
            {   
                uri += DetailsViewModel.ShipmentContentEntity.DeliveryAddressPhone;
            }


            uri = uri.Replace(" ", "");
            Device.OpenUri(new Uri(uri));
        }

        /// <summary>
        /// Checks the matching Has...StatusText flag again before opening the dialog, so a status
        /// without text opens nothing.
        /// </summary>
        private async void OpenStatusMessages(ShipmentWorkflowStatusType statusType)
        {
            if (statusType == ShipmentWorkflowStatusType.Delivery && HasDeliveryStatusText)
            {
                await ServiceAccessor.ShipmentStatusHelper.DisplayStatusInformations(DetailsViewModel, DeliveryWorkflowStatus);
            }
            else if (statusType == ShipmentWorkflowStatusType.Pickup && HasPickupStatusText)
            {
                await ServiceAccessor.ShipmentStatusHelper.DisplayStatusInformations(DetailsViewModel, PickupWorkflowStatus);
            }
        }

        /// <summary>
        /// Sums Packages over all positions, counts a missing value as 0, and appends the sum to
        /// the localized label. For example, positions with 3, null and 2 packages give the label
        /// followed by 5. A sum of 0 returns the label alone.
        /// </summary>
        private string GetPackageUnitsTotal()
        {
            double totalGPM = 0;
            string packageUnitsTotal = ServiceAccessor.LocalizationManager.DynamicResourceLoader["ShipmentDetailsVPETotal"];
            foreach (ShipmentTrackAndTracePositionEntity shipmentDetailsEntity in ShipmentContentDetails)
            {
                totalGPM += shipmentDetailsEntity.Packages.HasValue
                    ? shipmentDetailsEntity.Packages.Value
                    : 0;
            }

            if (totalGPM > 0)
            {
                return packageUnitsTotal + totalGPM;
            }
            else
            {
                return packageUnitsTotal;
            }
        }

        /// <summary>
        /// Rebuilds the texts that depend on the language: the shipment's date properties and the
        /// label inside PackageUnitsTotal.
        /// </summary>
        private void LanguageChanged()
        {
            DetailsViewModel.RefreshDateProperties();
            PackageUnitsTotal = GetPackageUnitsTotal();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each of the address commands takes an AddressType from the view. A value other than
        /// Loading or Delivery finds no coordinate, so nothing opens.
        /// </summary>
        public ICommand OpenMapWithLocationCommand { get; private set; }

        public ICommand StartNavigatingToCurrentLocationCommand { get; private set; }

        public ICommand OpenPhoneDialerCommand { get; private set; }

        public ICommand OpenStatusMessagesCommand { get; private set; }

        #endregion
    }
}
