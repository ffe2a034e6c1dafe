using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Interfaces.Helpers;
using System;

namespace EvlaTec.ViewModels.Controls
{
    public class PendingTourViewModel : Base.ViewModelBase
    {
        /// <summary>
        /// Holds the pickup address
        /// </summary>
        private string _pickupAddress = string.Empty;

        /// <summary>
        /// Holds the delivery address
        /// </summary>
        private string _deliveryAddress = string.Empty;

        /// <summary>
        /// Hods the tour no.
        /// </summary>
        private int _tourNo = 0;

        /// <summary>
        /// Holds a value that specifies if the model object is selected
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Holds an instance of <see cref="ILocalizationManager"/> that controls localizations
        /// </summary>
        ILocalizationManager _localizationManager;

        /// <summary>
        /// Holds the creation time.
        /// </summary>
        DateTime _creationDate = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingTourViewModel"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public PendingTourViewModel(PendingTourEntity entity, ILocalizationManager localizationManager)
        {
            TourNo = entity.TourNo;
            CreationTime = entity.Date;
            PickupAddress = entity.PickupAddress;
            DeliveryAddress = entity.DeliveryAddress;
            PendingShipmentEntity = entity;

            this._localizationManager = localizationManager;
        }

        /// <summary>
        /// Gets the pending tour entity.
        /// </summary>
        /// <value>
        /// The pending tour entity.
        /// </value>
        public PendingTourEntity PendingShipmentEntity { get; private set; }

        /// <summary>
        /// Updates the title.
        /// </summary>
        public void UpdateTitle()
        {
            // Title depends on IsSelected and on the localized text, so callers raise it again
            // after a language change.
            this.OnPropertyChanged(nameof(Title));
        }

        /// <summary>
        /// Gets or sets the model object selected represent a value that specifies if a model object is selected
        /// </summary>
        /// <value>
        /// true if selected model object, false if not.
        /// </value>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
  
                UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets the pickup address
        /// </summary>
        /// <value>
        /// The pickup address.
        /// </value>
        public string PickupAddress
        {
            get { return this._pickupAddress; }
            set
            {
                _pickupAddress = value;
                OnPropertyChanged(nameof(PickupAddress));
                OnPropertyChanged(nameof(AddressRow));
            }
        }

        /// <summary>
        /// Gets or sets the delivery address
        /// </summary>
        /// <value>
        /// The delivery address.
        /// </value>
        public string DeliveryAddress
        {
            get { return this._deliveryAddress; }
            set
            {
                this._deliveryAddress = value;
                this.OnPropertyChanged(nameof(DeliveryAddress));
                this.OnPropertyChanged(nameof(AddressRow));
            }
        }

        /// <summary>
        /// Gets the complete route
        /// </summary>
        /// <value>
        /// The complete route
        /// </value>
        public string AddressRow
        {
            get { return this.PickupAddress + " - " + this.DeliveryAddress; }
        }

        /// <summary>
        /// Gets the value that represents the header
        /// </summary>
        /// <value>
        /// The header
        /// </value>
        public string Title
        {
            get
            {
                // The localization manager must be set, which the constructor does, before a
                // selected title is read.
                return !IsSelected ? string.Format("{0}", TourNo) : $"{TourNo} - {_localizationManager.DynamicResourceLoader["PendingActionText"]}";
            }


        }

        /// <summary>
        /// Gets or sets the value that represents the tour no
        /// </summary>
        /// <value>
        /// The tour no.
        /// </value>
        public int TourNo
        {
            get { return this._tourNo; }
            set
            {
                _tourNo = value;
                OnPropertyChanged(nameof(TourNo));
            }
        }

        /// <summary>
        /// Gets or sets the value that represents the creation time
        /// </summary>
        /// <value>
        /// The creation time
        /// </value>
        public DateTime CreationTime
        {
            get { return _creationDate; }
            set
            {
                _creationDate = value;
                OnPropertyChanged(nameof(CreationTime));
            }
        }
    }
}
