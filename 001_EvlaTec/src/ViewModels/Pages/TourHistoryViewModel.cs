using EvlaTec.DataClasses;
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using EvlaTec.Core.Common;
using EvlaTec.Interfaces.ViewModels;
using EvlaTec.Extensions;

namespace EvlaTec.ViewModels.Pages
{
    /// <summary>
    /// View Model for TourHistoryPage View
    /// </summary>
    public class TourHistoryViewModel : ViewModelBase, IShipmentViewModelParent
    {
        #region Fields

        /// <summary>
        /// Holds a instance of <see cref="ShipmentViewModel"/>
        /// </summary>
        private ObservableCollection<ShipmentViewModel> _shipmentsHistory;

        /// <summary>
        /// Holsd a value that can specify if the cachings is activ
        /// </summary>
        private bool _isCachingInProgress;


        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TourHistoryViewModel"/> class.
        /// </summary>
        /// <param name="serviceAccessor">The service accessor.</param>
        public TourHistoryViewModel(ServiceAccessor serviceAccessor)
            : base(serviceAccessor)
        {
            // Registers the event handlers below, so the view model starts receiving cache updates
            // as soon as it is constructed.
            this.Initialize();
        }

        /// <summary>
        /// Initializes the ViewModel.
        /// </summary>
        private void Initialize()
        {
            this._shipmentsHistory = new ObservableCollection<ShipmentViewModel>();

            this.LoadDataCommand = new Command(this.LoadData);

            // Each id added to CachedIds fills the matching row through CachedCollectionChanged.
            this.ServiceAccessor.ShipmentHistoryBLL.CachedIds.CollectionChanged += this.CachedCollectionChanged;
            // CachingCompleted ends the remaining busy rows and the page-level caching flag.
            this.ServiceAccessor.ShipmentHistoryBLL.CachingCompleted += this.CachingCompleted;
            // The language action is keyed by this type, so formatted dates are refreshed after a
            // language switch.
            DynamicResourceLoader.Instance.LanguageChangedCommand.AddAction(this.GetType(), this.LanguageChanged);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the shipment business logic.
        /// </summary>
        public ShipmentBLL ShipmentBLL
        {
            get { return ServiceAccessor.ShipmentBLL; }
        }

        /// <summary>
        /// Gets the template manager.
        /// </summary>
        public ITemplateManager TemplateManager
        {
            get { return ServiceAccessor.TemplateManager; }
        }

        /// <summary>
        /// Gets the navigation manager.
        /// </summary>
        public INavigationManager NavigationManager
        {
            get { return ServiceAccessor.NavigationManager; }
        }

        /// <summary>
        /// Gets or sets the shipment history entity.
        /// </summary>
        /// <value>
        /// The shipment history entity.
        /// </value>
        public ShipmentHistoryEntity ShipmentHistoryEntity { get; set; }

        /// <summary>
        /// Gets or sets the shipment history.
        /// </summary>
        /// <value>
        /// The shipment history.
        /// </value>
        public ObservableCollection<ShipmentViewModel> ShipmentHistory
        {
            get { return this._shipmentsHistory; }
            set
            {
                this._shipmentsHistory = value;
                this.OnPropertyChanged(nameof (this.ShipmentHistory));
            }
        }

        /// <summary>
        /// Gets or sets value that specify if the caching process is activ.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is caching in progress; otherwise, <c>false</c>.
        /// </value>
        public bool IsCachingInProgress
        {
            get { return this._isCachingInProgress; }
            set
            {
                this._isCachingInProgress = value;
                this.OnPropertyChanged(nameof (this.IsCachingInProgress));
            }
        }

        /// <summary>
        /// Gets the shipment history identifier.
        /// </summary>
        /// <value>
        /// The shipment history identifier.
        /// </value>
        public int ShipmentHistoryId
        {
            // Returns 0 until LoadData has stored an entity; GetContent receives that 0 if ids
            // arrive earlier.
            get { return this.ShipmentHistoryEntity != null ? this.ShipmentHistoryEntity.EvlaTecId : 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the selected shipments.
        /// </summary>
        /// <param name="statusType">Type of the status.</param>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public List<ShipmentViewModel> GetSelectedShipments(ShipmentWorkflowStatusType statusType, int? id)
        {
            // The returned list always holds exactly one element, which is null when id is null,
            // the status is neither Pickup nor Delivery, or no row matches.
            List<ShipmentViewModel> shipments = new List<ShipmentViewModel>();
            ShipmentViewModel tmp = null;

            if (id.HasValue)
            {
                if (statusType == ShipmentWorkflowStatusType.Pickup)
                {
                    // Only the first shipment with this loading address is returned, even if
                    // several share it.
                    tmp = this.ShipmentHistory.FirstOrDefault(p => p.ShipmentEntity.LoadingAddressId == id);
                }
                else if(statusType == ShipmentWorkflowStatusType.Delivery)
                {
                    tmp = this.ShipmentHistory.FirstOrDefault(p => p.ShipmentEntity.UnloadingAddressId == id);
                }

            }

            shipments.Add(tmp);
            return shipments;
        }

        /// <summary>
        /// Gets or sets the load data command.
        /// </summary>
        /// <value>
        /// The load data command.
        /// </value>
        public ICommand LoadDataCommand { get; private set; }

        /// <summary>
        /// Loads the models.
        /// </summary>
        public async void LoadData()
        {
            // The list is cleared before the await, so the page is empty while the history is
            // being fetched.
            this.IsBusy = true;
            this.IsCachingInProgress = true;
            this.ShipmentHistory.Clear();

            //Get new entity
            OperationResult<ShipmentHistoryEntity> result = await this.ServiceAccessor.ShipmentHistoryBLL.GetShipmentHistory();

            // A failed call or a missing result or shipment list leaves ShipmentHistoryEntity
            // unchanged and only clears the caching flag.
            if (result.Success && result.Result != null && result.Result.Shipments != null)
            {
                this.ShipmentHistoryEntity = result.Result;
                // Rows are added before caching starts, so each cached id can find its row.
                this.StartContentCaching(this.ShipmentHistoryEntity.Shipments);
            }
            else
            {
                // No caching starts on this path, so CachingCompleted will not reset the flag; it
                // is reset here instead.
                this.IsCachingInProgress = false;
            }

            this.IsBusy = false;
        }

        #region Caching

        /// <summary>
        /// Starts the caching process.
        /// </summary>
        /// <param name="entities">The entities.</param>
        private void StartContentCaching(IReadOnlyList<ShipmentOverviewEntity> entities)
        {
            // Only the rows allowed for one page by RestrictCollectionSize are shown, while
            // StartCaching receives every entity; ids outside the page find no row and are
            // skipped.
            this.AddEntitiesAsViewModel(entities);
            this.ServiceAccessor.ShipmentHistoryBLL.StartCaching(entities);
        }

        /// <summary>
        /// Adds the entities as view model.
        /// </summary>
        /// <param name="entities">The entities.</param>
        private void AddEntitiesAsViewModel(IReadOnlyList<ShipmentOverviewEntity> entities)
        {
            // Do not add all entities. Only add entities which fit into one page.
            foreach (ShipmentOverviewEntity entity in entities.RestrictCollectionSize(CurrentAction))
            {
                ShipmentHistory.Add(new ShipmentViewModel(entity, this));
            }
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <param name="shipmentContentId">The shipment content identifier.</param>
        /// <param name="shipmentHistoryId">The shipment history identifier.</param>
        /// <returns></returns>
        private ShipmentContentEntity GetContent(int shipmentContentId, int shipmentHistoryId)
        {
            ShipmentContentEntity returnValue = null;

            var contentResult = this.ServiceAccessor.ShipmentHistoryBLL.GetShipmentContent(shipmentContentId, shipmentHistoryId);
            // A failed lookup returns null, and the caller then leaves the row's content
            // unchanged.
            if (contentResult.Success)
            {
                returnValue = contentResult.Result;
            }

            return returnValue;
        }

        /// <summary>
        /// Updates the content with workflow.
        /// </summary>
        /// <param name="entity">The entity containing content over this shipment</param>
        private void UpdateContentWithWorkflow(ShipmentContentEntity entity)
        {
            // Workflows is indexed by the content's OrderId; offline (no Workflows) the content
            // keeps the workflow stored with it.
            ShipmentWorkflowEntity workflow;
            if (this.ShipmentHistoryEntity.Workflows != null && this.ShipmentHistoryEntity.Workflows.TryGetValue(entity.OrderId, out workflow))
            {
                entity.AppSpedWorkflowEntity = workflow;
                this.ServiceAccessor.ShipmentHistoryBLL.UpdateShipmentContent(entity);
            }
        }

        #endregion

        #region Event Implementation

        /// <summary>
        /// Triggered when [cached changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void CachedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; removals and resets from the cache collection are
            // ignored.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // The cache collection is expected to hold int ids; the foreach cast fails for any
                // other element type.
                foreach (int id in e.NewItems)
                {
                    ShipmentViewModel viewModel = this.ShipmentHistory.FirstOrDefault(p => p.ShipmentEntity.EvlaTecId == id);
                    if (viewModel != null)
                    {
                        ShipmentContentEntity entity = this.GetContent(id, ShipmentHistoryId);

                        if (entity != null)
                        {
                            this.UpdateContentWithWorkflow(entity);
                            viewModel.ShipmentContentEntity = entity;
                        }

                        // The row is marked cached even when no content could be read, so its busy
                        // state ends either way.
                        viewModel.IsBusy = false;
                        viewModel.IsShipmentCached = true;
                    }
                }
            }
        }

        /// <summary>
        /// Triggered when [caching completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CachingCompleted(object sender, EventArgs e)
        {
            // ToList takes a snapshot before the rows are changed, so changing IsBusy does not
            // disturb the enumeration.
            foreach (ShipmentViewModel shipmentViewModel in this.ShipmentHistory.Where(p => p.IsBusy).ToList())
            {
                shipmentViewModel.IsBusy = false;
            }

            this.IsCachingInProgress = false;
        }

        #endregion

        #endregion

        /// <summary>
        /// Handles what will happen when the language is changed.
        /// </summary>
        private void LanguageChanged()
        {
            this.ShipmentHistory.ForEach(p => p.RefreshDateProperties());
        }
    }
}
