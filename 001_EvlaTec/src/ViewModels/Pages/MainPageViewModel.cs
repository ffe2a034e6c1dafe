/*
 * Drives the main menu's four navigation tiles: overview, chat, pending routes and tour history.
 * Each tile is an ActionTileViewModel whose CurrentAction is MainPage and whose NextAction is the
 * target page. Each time the view appears, RefreshActionTiles updates the tile badges from shared
 * services: whether a tour number is cached, how many pending shipments exist and how many message
 * notifications are waiting.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Misc;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;

namespace EvlaTec.ViewModels.Pages
{
    public class MainPageViewModel : ViewModelBase
    {
        public ActionTileViewModel ChatPageViewModel
        {
            get => _chatPageViewModel;
            set
            {
                _chatPageViewModel = value;
                OnPropertyChanged(nameof(ChatPageViewModel));
            }
        }

        public ActionTileViewModel OverviewPageViewModel
        {
            get => _overviewPageViewModel;
            set
            {
                _overviewPageViewModel = value;
                OnPropertyChanged(nameof(OverviewPageViewModel));
            }
        }

        public ActionTileViewModel PendingPageViewModel
        {
            get => _pendingPageViewModel;
            set
            {
                _pendingPageViewModel = value;
                OnPropertyChanged(nameof(PendingPageViewModel));
            }
        }

        public ActionTileViewModel TourHistoryPageViewModel
        {
            get => _tourHistoryPageViewModel;
            set
            {
                _tourHistoryPageViewModel = value;
                OnPropertyChanged(nameof(TourHistoryPageViewModel));
            }
        }

        private ActionTileViewModel _overviewPageViewModel;
        private ActionTileViewModel _chatPageViewModel;
        private ActionTileViewModel _pendingPageViewModel;
        private ActionTileViewModel _tourHistoryPageViewModel;

        public MainPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        /// <summary>
        /// Needs Initialize to have created all four tiles.
        /// </summary>
        public void RefreshActionTiles()
        {
            // The overview tile's indicator is shown only while the current web API has a cached
            // tour number.
            OverviewPageViewModel.IsIndicatorVisible = IsTourCached();
            PendingPageViewModel.NotificationCount = GetPendingRoutesCount();
            ChatPageViewModel.NotificationCount = ServiceAccessor.NotificationManager.GetMessageNotifications().Count;
        }

        /// <summary>
        /// Writes the backing fields directly, so no change notifications are raised during
        /// construction.
        /// </summary>
        private void Initialize()
        {
            _overviewPageViewModel = new ActionTileViewModel(ServiceAccessor);
            _overviewPageViewModel.CurrentAction = NavigationAction.MainPage;
            _overviewPageViewModel.NextAction = NavigationAction.OverviewPage;

            _chatPageViewModel = new ActionTileViewModel(ServiceAccessor);
            _chatPageViewModel.CurrentAction = NavigationAction.MainPage;
            _chatPageViewModel.NextAction = NavigationAction.ChatPage;

            _pendingPageViewModel = new ActionTileViewModel(ServiceAccessor);
            _pendingPageViewModel.CurrentAction = NavigationAction.MainPage;
            _pendingPageViewModel.NextAction = NavigationAction.PendingRoutePage;

            _tourHistoryPageViewModel = new ActionTileViewModel(ServiceAccessor);
            _tourHistoryPageViewModel.CurrentAction = NavigationAction.MainPage;
            _tourHistoryPageViewModel.NextAction = NavigationAction.TourHistoryPage;
        }

        /// <summary>
        /// Without a current web API there can be no cached tour, so the answer is false.
        /// </summary>
        private bool IsTourCached()
        {
            if (ServiceAccessor.WebApiBLL.CurrentWebApi == null)
            {
                return false;
            }

            return ServiceAccessor.WebApiBLL.CurrentWebApi.CachedTourNo != null;
        }

        private int GetPendingRoutesCount()
        {
            return ServiceAccessor.PendingShipmentBLL.GetCount();
        }
        
        /// <summary>
        /// Tiles are refreshed before the base handling runs, so every appearance shows current
        /// counts.
        /// </summary>
        protected override void ViewAppeared()
        {
            RefreshActionTiles();
            base.ViewAppeared();
        }
    }
}
