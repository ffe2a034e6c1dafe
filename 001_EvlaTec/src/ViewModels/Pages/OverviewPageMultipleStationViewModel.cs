/*
 * Shows a tour as a list of stations, each holding its shipments, and fills in their details as
 * background caching progresses. LoadData fetches the tour's stations on a worker thread, updates
 * the tour status, records the tour number as cached, builds view models on the main thread and
 * then starts caching in StationBLL. Station and Depot waypoints go into Stations and are numbered
 * from 1; every other waypoint goes into HiddenStations. The handlers subscribed in Initialize
 * react to StationBLL: each new cached id loads that station's shipment details, and the
 * completion event clears the remaining busy flags and reports the first shipment.
 */
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Controls;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Specialized;
using EvlaTec.Core.Common.Enumes;
using System;
using System.Collections.Generic;
using EvlaTec.Core.Models.Entities.FuelTransaction;
using EvlaTec.Core.Models.Entities.SmsCode;
using EvlaTec.Core.Common;
using EvlaTec.Core.Models.Entities.Shipment;
using System.Linq.Expressions;
using EvlaTec.Core.Models.Entities;
using EvlaTec.ViewModels.Base;

namespace EvlaTec.ViewModels.Pages
{
    public class OverviewPageMultipleStationViewModel : OverviewPageViewModelBase
    {
        public ObservableCollection<StationViewModel> Stations
        {
            get => _stations;
            set
            {
                _stations = value;
                OnPropertyChanged(nameof(Stations));
            }
        }

        // These are undefined waypoints
        public ObservableCollection<StationViewModel> HiddenStations
        {
            get => _hiddenStations;
            set
            {
                _hiddenStations = value;
                OnPropertyChanged(nameof(HiddenStations));
            }
        }

        /// <summary>
        /// Counts only visible stations, so a tour made only of hidden waypoints reports not
        /// loaded.
        /// </summary>
        public override bool IsTourLoaded => Stations.Count > 0;
        public override bool IsMultipleStations => true;

        private ObservableCollection<StationViewModel> _stations;
        private ObservableCollection<StationViewModel> _hiddenStations;

        public OverviewPageMultipleStationViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            
        }

        public override void Clear()
        {
            Stations.Clear();
            HiddenStations.Clear();
            TourNo = null;
            TruckLicensePlate = string.Empty;
            TrailerLicensePlate = string.Empty;
        }

        /// <summary>
        /// TourNo must hold a value, since casting a null int? to int throws
        /// InvalidOperationException. The caching indicators are switched off after every path
        /// inside the task: success, a null result, or failure.
        /// </summary>
        public override async void LoadData(bool isRefreshing = false)
        {
            Stations.Clear();
            HiddenStations.Clear();
            EnableCachingIndicators(isRefreshing);

            await Task.Run(async () =>
            {
                var operationResult = await ServiceAccessor.StationBLL.GetStations((int)TourNo);
                if (operationResult.Success)
                {
                    if (operationResult.Result != null)
                    {
                        // The status update covers the shipments of all waypoints, including those
                        // later placed in HiddenStations.
                        await UpdateTourStatus(operationResult.Result.SelectMany(p => p.Shipments), TourAcknowledgeStatusId);
                        ServiceAccessor.WebApiBLL.UpdateCachedTourNo(ServiceAccessor.WebApiBLL.CurrentWebApi, TourNo);
                        // The bound collections are filled on the main thread, and caching waits
                        // until they are.
                        await Device.InvokeOnMainThreadAsync(() => AddEntitiesAsViewModels(operationResult.Result.ToList()));
                        ServiceAccessor.StationBLL.StartCaching(operationResult.Result);
                    }
                    else
                    {
                        // A successful call with a null result resets the page instead of building
                        // any stations.
                        ResetData();
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => DisplayErrorMessage(operationResult.ResultRaport));
                }

                Device.BeginInvokeOnMainThread(() => DisableCachingIndicators());
            });
        }

        /// <summary>
        /// Each new item is unboxed as an int station id. Only Stations is searched, so an id
        /// belonging to a hidden waypoint finds nothing, and LoadStationContent ignores the null.
        /// </summary>
        private void CachedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (int id in e.NewItems)
                {
                    var station = Stations.FirstOrDefault(p => p.StationEntity.EvlaTecId == id);
                    LoadStationContent(station);
                }
            }
        }

        /// <summary>
        /// The busy stations are copied with ToList before their flags are changed. The shipment
        /// passed on is the first one of the first station, or null when there are no stations or
        /// that station has no shipments.
        /// </summary>
        private void CachingCompleted(object sender, EventArgs e)
        {
            StationViewModel station = Stations.FirstOrDefault();
            ShipmentViewModel shipment = station?.Shipments.FirstOrDefault();
            
            foreach (StationViewModel stationViewModel in Stations.Where(p => p.IsBusy).ToList())
            {
                stationViewModel.IsBusy = false;
            }

            OnTourLoadingCompleted(shipment);
        }

        public override void GetQrCode(object obj)
        {
            
        }

        /// <summary>
        /// Returns every shipment of the station whose EvlaTecId equals id. A null id or an
        /// unmatched id gives an empty list.
        /// </summary>
        public override List<ShipmentViewModel> GetSelectedShipments(ShipmentWorkflowStatusType statusType, int? id)
        {
            List<ShipmentViewModel> shipmentViewModels = new List<ShipmentViewModel>();
            if (id != null)
            {
                var station = Stations.FirstOrDefault(p => p.StationEntity.EvlaTecId == id);
                if (station != null)
                {
                    shipmentViewModels.AddRange(station.Shipments);
                }
            }

            return shipmentViewModels;
        }

        protected override void UpdateTranslations()
        {
            // Only visible stations get refreshed status text.
            Stations.ForEach(station =>
            {
                station.UpdateStatusText();
            });
        }

        protected override void Initialize()
        {
            base.Initialize();

            Stations = new ObservableCollection<StationViewModel>();
            HiddenStations = new ObservableCollection<StationViewModel>();

            // Both handlers are attached once here and stay attached for the lifetime of this view
            // model.
            ServiceAccessor.StationBLL.CachedIds.CollectionChanged += CachedCollectionChanged;
            ServiceAccessor.StationBLL.CachingCompleted += CachingCompleted;
        }

        /// <summary>
        /// Writes the plates into every shipment entity of the visible stations and skips shipments
        /// without an entity.
        /// </summary>
        protected override void UpdateShipmentPlates(string truckLicensePlate, string trailerLicensePlate)
        {
            foreach (StationViewModel station in Stations)
            {
                foreach (ShipmentViewModel shipment in station.Shipments)
                {
                    if (shipment.ShipmentEntity != null)
                    {
                        shipment.ShipmentEntity.TruckLicensePlate = truckLicensePlate;
                        shipment.ShipmentEntity.TrailerLicensePlate = trailerLicensePlate;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the main thread from LoadData. Only Stations is cleared here; HiddenStations has
        /// already been emptied by LoadData.
        /// </summary>
        private void AddEntitiesAsViewModels(List<StationEntity> stations)
        {
            Stations.Clear();
            foreach (var station in stations)
            {
                if (station.WaypointType == (int)WaypointType.Station || station.WaypointType == (int)WaypointType.Depot)
                {
                    Stations.Add(new StationViewModel(station, this));
                }
                else
                {
                    HiddenStations.Add(new StationViewModel(station, this));
                }

            }

            RecalculateStationNumbers();
        }

        /// <summary>
        /// Numbers follow list order from 1, so three visible stations get 1, 2 and 3. Hidden
        /// waypoints get no number.
        /// </summary>
        private void RecalculateStationNumbers()
        {
            for (int i = 1; i < Stations.Count + 1; i++)
            {
                Stations[i - 1].StationNo = i;
            }
        }

        /// <summary>
        /// Details for each shipment are looked up by its entity's EvlaTecId before that shipment
        /// is marked cached. The station itself is marked cached only after all of its shipments
        /// are.
        /// </summary>
        private void LoadStationContent(StationViewModel station)
        {
            if (station != null)
            {
                foreach (ShipmentViewModel shipment in station.Shipments)
                {
                    shipment.ShipmentContentEntity = GetDetails(shipment.ShipmentEntity.EvlaTecId);
                    shipment.IsBusy = false;
                    shipment.IsShipmentCached = true;
                }

                station.UpdateStreet();
                station.IsBusy = false;
                station.IsCached = true;
            }
        }
    }
}
