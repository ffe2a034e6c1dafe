/*
 * Lists the pending tours of the current web API and lets the user accept one. LoadData reads the
 * tours off the UI thread, rebuilds PendingRoutes on it, then marks the row whose tour number
 * matches the web API's cached tour. PendingActionCommand asks for confirmation, copies the tour
 * when offline, selects it and navigates on to NextAction. Language changes refresh the row
 * titles, and returning to the page reloads the list.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Extensions;
using EvlaTec.Helpers;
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
    public class PendingPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// The constructor's call to Initialize assigns a new collection straight to this field,
        /// without raising a property change.
        /// </summary>
        private ObservableCollection<PendingTourViewModel> _pendingRoutes = new ObservableCollection<PendingTourViewModel>();

        #endregion Fields

        #region Constructors

        public PendingPageViewModel(ServiceAccessor serviceAccessor)
            : base(serviceAccessor)
        {
            Initialize();
        }

        #endregion Constructors

        #region Properties

        public ObservableCollection<PendingTourViewModel> PendingRoutes
        {
            get => _pendingRoutes;
            set
            {
                _pendingRoutes = value;
                OnPropertyChanged(nameof(PendingRoutes));
            }
        }

        /// <summary>
        /// Assigned in Initialize, and its parameter is the tapped row.
        /// </summary>
        public ICommand PendingActionCommand
        {
            get;
            private set;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The IsBusy check makes overlapping calls do nothing, not queue. The tours are read inside
        /// Task.Run, and the list is changed on the UI thread.
        /// </summary>
        public async void LoadData()
        {
            await Task.Run(async () =>
           {
               // The busy check and the flag are both set inside the worker.
               if (IsBusy == false)
               {
                   IsBusy = true;

                   var pendingTours = await ServiceAccessor.PendingShipmentBLL.GetPendingTours(GetDisplayMode());
                   // This is awaited so the rebuilt rows exist before UpdateSelectedPendingRoute
                   // searches them.
                   await Device.InvokeOnMainThreadAsync(() =>
                   {
                       PendingRoutes.Clear();
                       AddEntitiesAsViewModels(pendingTours);
                   });

                   UpdateSelectedPendingRoute();
                   IsBusy = false;
               }
           });
        }

        private void AddEntitiesAsViewModels(IReadOnlyList<PendingTourEntity> entities)
        {
            foreach (var item in entities.RestrictCollectionSize(CurrentAction))
            {
                PendingRoutes.Add(new PendingTourViewModel(item, ServiceAccessor.LocalizationManager));
            }
        }

        private async void PendingAction(PendingTourViewModel pendingRouteViewModel)
        {
            // A declined prompt leaves everything unchanged.
            var displayResult = await ServiceAccessor.DialogManager.DisplayPromptAsync(CurrentAction, ServiceAccessor.LocalizationManager.DynamicResourceLoader["RouteAcceptMessage4"]);

            if (displayResult)
            {
                var isOnline = ToolbarViewModel.IsOnline;

                // Only when offline is the tour copied, on a worker thread, before navigating;
                // online nothing is copied here.
                if (isOnline == false)
                {
                    await Task.Run(() => ServiceAccessor.PendingShipmentBLL.CopyPendingTour(pendingRouteViewModel.TourNo, GetDisplayMode()));
                }

                UpdateSelectedPendingRoute(pendingRouteViewModel);

                // The chosen row is passed as the navigation argument.
                await ServiceAccessor.NavigationManager.GoToAction(CurrentAction, NextAction, pendingRouteViewModel);
            }
        }

        /// <summary>
        /// With no argument, it finds the row whose TourNo equals the cached tour number (0 when
        /// none is stored) and calls itself with that row. With a row, it deselects the first
        /// selected row and selects the given one. Any exception, such as from a null
        /// CurrentWebApi, is swallowed, so the selection stays as it was.
        /// </summary>
        private void UpdateSelectedPendingRoute(PendingTourViewModel pendingRouteViewModel = null)
        {
            try
            {
                if (pendingRouteViewModel == null)
                {
                    var cachedTourNo = ServiceAccessor.WebApiBLL.CurrentWebApi.CachedTourNo.HasValue ? ServiceAccessor.WebApiBLL.CurrentWebApi.CachedTourNo.Value : 0;
                    var itemViewModel = PendingRoutes.FirstOrDefault(p => p.TourNo == cachedTourNo);
                    if (itemViewModel != null)
                    {
                        UpdateSelectedPendingRoute(itemViewModel);
                    }
                }
                else
                {
                    var currentSelected = PendingRoutes.FirstOrDefault(p => p.IsSelected);
                    if (currentSelected != null)
                    {
                        currentSelected.IsSelected = false;
                    }

                    pendingRouteViewModel.IsSelected = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Falls back to Tour when there is no current web API; otherwise it uses the API's stop
        /// mode setting.
        /// </summary>
        private StationDisplayMode GetDisplayMode()
        {
            var displayMode = StationDisplayMode.Tour;
            if (ServiceAccessor.WebApiBLL.CurrentWebApi is object)
            {
                displayMode = ServiceAccessor.WebApiBLL.CurrentWebApi.AppSpedWebApiSettingsEntity.ApiStopMode;
            }

            return displayMode;
        }

        private void Initialize()
        {
            _pendingRoutes = new ObservableCollection<PendingTourViewModel>();

            PendingActionCommand = new Command<PendingTourViewModel>(PendingAction);

            // The handler is registered under this view model's runtime type.
            ServiceAccessor.LocalizationManager.DynamicResourceLoader.LanguageChangedCommand.AddAction(GetType(), LanguageChanged);
        }

        private void LanguageChanged()
        {
            foreach (var pending in PendingRoutes)
            {
                pending.UpdateTitle();
            }
        }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            // Always passes false for isBackAction, whatever value was received.
            base.OnNavigatedFrom(previousAction, argument, false);
            // LoadData is not awaited, so the next line runs against the old rows. LoadData
            // selects the cached tour again once its reload finishes.
            LoadData();
            UpdateSelectedPendingRoute();
        }

        #endregion Methods
    }
}
