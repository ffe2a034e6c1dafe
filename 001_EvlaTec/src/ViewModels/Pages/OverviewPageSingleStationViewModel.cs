/*
 * Shows the shipments of one tour as a flat list and fills in each row's details as the shipment
 * business layer caches them. LoadData clears the list and fetches the overviews for TourNo on a
 * worker thread. On success it adds the rows and starts caching on the UI thread. Each id added to
 * CachedIds then loads that row's contents, and CachingCompleted clears any busy flags still set.
 * Initialize subscribes to both events and Dispose removes those handlers.
 */
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Localization;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Extensions;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Pages
{
    public class OverviewPageSingleStationViewModel : OverviewPageViewModelBase
    {
        #region Fields

        /// <summary>
        /// Null until Initialize assigns it, so IsTourLoaded and the other members that read the
        /// list work only after Initialize has run.
        /// </summary>
        private ObservableCollection<ShipmentViewModel> _shipmentOverviews;

        #endregion Fields

        #region Constructors

        public OverviewPageSingleStationViewModel(ServiceAccessor serviceAccessor)
            : base(serviceAccessor)
        {
        }

        #endregion Constructors

        #region Properties

        public ObservableCollection<ShipmentViewModel> ShipmentOverviews
        {
            get => _shipmentOverviews;
            set
            {
                _shipmentOverviews = value;
                OnPropertyChanged(nameof(ShipmentOverviews));
            }
        }

        /// <summary>
        /// False right after LoadData clears the list, and stays false until StartDetailsCaching
        /// adds rows.
        /// </summary>
        public override bool IsTourLoaded => ShipmentOverviews.Count > 0;
        public override bool IsMultipleStations => false;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Rows whose id never showed up in CachedIds are still busy here, so all remaining busy
        /// flags are cleared. The first row, or null for an empty list, goes to
        /// OnTourLoadingCompleted.
        /// </summary>
        private void CachingCompleted(object sender, EventArgs e)
        {
            var firstShipment = ShipmentOverviews.FirstOrDefault();
            foreach (var seShip in ShipmentOverviews.Where(p => p.IsBusy).ToList())
            {
                seShip.IsBusy = false;
            }

            OnTourLoadingCompleted(firstShipment);
        }

        /// <summary>
        /// CachedIds holds the EvlaTec ids whose details are now stored. Each id added triggers a
        /// detail load for the matching row. Ids with no row, such as ones cut off by
        /// RestrictCollectionSize, are ignored.
        /// </summary>
        private void CachedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems is object && e.NewItems.Count > 0)
            {
                foreach (var evlaTecId in e.NewItems)
                {
                    // The unboxing cast assumes CachedIds holds int values.
                    var shipmentId = (int)evlaTecId;
                    var shipment = ShipmentOverviews.FirstOrDefault(p => p.ShipmentEntity.EvlaTecId == shipmentId);
                    if (shipment != null)
                    {
                        // GetDetails supplies the contents for that id, and the row is then shown
                        // as cached and no longer busy.
                        shipment.ShipmentContentEntity = GetDetails(shipmentId);
                        shipment.IsBusy = false;
                        shipment.IsShipmentCached = true;
                    }
                }
            }
        }

        /// <summary>
        /// A numeric scan such as "123" sets TourNo to 123 and reloads. A non-numeric one such as
        /// "abc" sets TourNo to null without loading.
        /// </summary>
        public override async void GetQrCode(object obj)
        {
            await ServiceAccessor.DialogManager.DisplayQrCodePicker(CurrentAction, result =>
            {
                if (int.TryParse(result, out int convertedValue))
                {
                    TourNo = convertedValue;
                    LoadData();
                }
                else
                {
                    TourNo = null;
                }
            });
        }

        protected override void Initialize()
        {
            base.Initialize();

            ShipmentOverviews = new ObservableCollection<ShipmentViewModel>();
            // Subscribed after the list exists, because both handlers read it.
            ServiceAccessor.ShipmentBLL.CachedIds.CollectionChanged += CachedCollectionChanged;
            ServiceAccessor.ShipmentBLL.CachingCompleted += CachingCompleted;
        }

        protected override void UpdateShipmentPlates(string truckLicensePlate, string trailerLicensePlate)
        {
            // Rows without a ShipmentEntity are skipped rather than given plates.
            foreach (var shipment in ShipmentOverviews)
            {
                if (shipment.ShipmentEntity is object)
                {
                    shipment.ShipmentEntity.TruckLicensePlate = truckLicensePlate;
                    shipment.ShipmentEntity.TrailerLicensePlate = trailerLicensePlate;
                }
            }
        }

        protected override void UpdateTranslations()
        {
            ShipmentOverviews.ForEach(p => p.RefreshDateProperties());
        }

        private void AddEntitiesAsViewModels(IReadOnlyList<ShipmentOverviewEntity> entities)
        {
            // Rows are made only for the entities RestrictCollectionSize returns for
            // CurrentAction, while StartCaching still gets the full list.
            foreach (var item in entities.RestrictCollectionSize(CurrentAction))
            {
                ShipmentOverviews.Add(new ShipmentViewModel(item, this));
            }
        }

        private void StartDetailsCaching(IReadOnlyList<ShipmentOverviewEntity> entities)
        {
            // The rows are added before StartCaching is called, so cached ids can find their row.
            // The bound collection is also changed on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                AddEntitiesAsViewModels(entities);
                ServiceAccessor.ShipmentBLL.StartCaching(entities);
            });
        }

        public override async void LoadData(bool isRefreshing = false)
        {
            // The list is cleared on the calling thread before the worker starts, so old rows
            // disappear at once.
            EnableCachingIndicators(isRefreshing);

            var operationResult = new OperationResult<IReadOnlyList<ShipmentOverviewEntity>>(OperationResultSource.Exception);

            ShipmentOverviews.Clear();

            await Task.Run(async () =>
            {
                operationResult = await ServiceAccessor.ShipmentBLL.GetShipmentOverviewsByRouteIdAsync(TourNo.Value);

                if (operationResult.Success)
                {
                    // The tour status is updated for any successful result, including an empty
                    // one.
                    await UpdateTourStatus(operationResult.Result, TourAcknowledgeStatusId);

                    if (operationResult.Result is object && operationResult.Result.Count > 0)
                    {
                        // Only a non-empty tour is recorded as the current web API's cached tour
                        // number, which the pending page uses to preselect a row.
                        ServiceAccessor.WebApiBLL.UpdateCachedTourNo(ServiceAccessor.WebApiBLL.CurrentWebApi, TourNo);

                        StartDetailsCaching(operationResult.Result);
                    }
                    else
                    {
                        ResetData();
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => DisplayErrorMessage(operationResult.ResultRaport));
                }

                // Runs after the success and failure branches alike, so the indicators turned on
                // at the start are switched off.
                Device.BeginInvokeOnMainThread(() => DisableCachingIndicators());
            });
        }

        public override void Clear()
        {
            ShipmentOverviews.Clear();
            TourNo = null;
            TruckLicensePlate = string.Empty;
            TrailerLicensePlate = string.Empty;
        }

        /// <summary>
        /// For example, Ready with id 7 returns the rows whose LoadingAddressId is 7, and Loaded
        /// matches UnloadingAddressId instead. Any other status or a null id gives an empty list.
        /// </summary>
        public override List<ShipmentViewModel> GetSelectedShipments(ShipmentWorkflowStatusType statusType, int? id)
        {
            var shipments = new List<ShipmentViewModel>();
            if (id.HasValue)
            {
                switch (statusType)
                {
                    case ShipmentWorkflowStatusType.Loaded:
                        shipments = ShipmentOverviews.Where(p => p.ShipmentEntity.UnloadingAddressId == id).ToList();
                        break;

                    case ShipmentWorkflowStatusType.Ready:
                        shipments = ShipmentOverviews.Where(p => p.ShipmentEntity.LoadingAddressId == id).ToList();
                        break;
                }
            }

            return shipments;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribing stops the business layer from calling back into this view model after
            // disposal.
            ServiceAccessor.ShipmentBLL.CachedIds.CollectionChanged -= CachedCollectionChanged;
            ServiceAccessor.ShipmentBLL.CachingCompleted -= CachingCompleted;
        }

        #endregion Methods
    }
}
