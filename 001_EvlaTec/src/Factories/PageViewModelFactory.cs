/*
 * Builds the page view model for a navigation action and gives it a fresh toolbar view model. It
 * then records on both the action served and the action that comes next. Overview picks its
 * concrete type from the current web API's stop mode, and each other handled action maps to one
 * fixed type. Actions with no case get null.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Factories;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;

namespace EvlaTec.Factories
{
    public class PageViewModelFactory : IViewModelFactory<ViewModelBase, NavigationAction>
    {
        /// <summary>
        /// A new view model and a new toolbar are created on every call and nothing is cached, so
        /// two calls for the same action yield two separate instances.
        /// </summary>
        public ViewModelBase Create(NavigationAction action, ServiceAccessor serviceAccessor)
        {
            ViewModelBase viewModel = null;
            // The toolbar is built before the switch so a case can adjust it, as Main does with
            // the back button. It is attached only after the switch.
            var toolbar = new NavigationToolbarViewModel(serviceAccessor);
            switch (action)
            {
                case NavigationAction.Overview:
                    {
                        // Multiple-station mode is the default when no web API (or its settings, for a
                        // server added in Settings) is current.
                        var pageMode = StationDisplayMode.MultipleStation;
                        // The null-conditional covers both a missing current web API and one
                        // without settings; either keeps the MultipleStation default.
                        if (serviceAccessor.WebApiBLL.CurrentWebApi?.AppSpedWebApiSettingsEntity!=null)
                            pageMode = serviceAccessor.WebApiBLL.CurrentWebApi.AppSpedWebApiSettingsEntity.ApiStopMode;
                        // IndividualSingleStation reuses the single-station view model. A mode
                        // with no case leaves viewModel null, so NextAction is skipped and the
                        // method returns null.
                        switch (pageMode)
                        {
                            case StationDisplayMode.SingleStation:
                                viewModel = new OverviewPageSingleStationViewModel(serviceAccessor);
                                break;
                            case StationDisplayMode.MultipleStation:
                                viewModel = new OverviewPageMultipleStationViewModel(serviceAccessor);
                                break;
                            case StationDisplayMode.IndividualSingleStation:
                                viewModel = new OverviewPageSingleStationViewModel(serviceAccessor);
                                break;
                        }
                        if(viewModel!=null)
                            viewModel.NextAction = NavigationAction.Details;
                        break;
                    }
                case NavigationAction.Pending:
                    viewModel = new PendingPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.Overview;
                    break;
                case NavigationAction.History:
                    viewModel = new TourHistoryViewModel(serviceAccessor);
                    // History, Status and Details name themselves as NextAction; the other pages
                    // point on to a different action.
                    viewModel.NextAction = NavigationAction.History;
                    break;
                case NavigationAction.Start:
                    viewModel = new StartPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.Main;
                    break;
                case NavigationAction.Main:
                    viewModel = new MainPageViewModel(serviceAccessor);
                    // Main, ChatDetails, Settings, EventsDetails and ExternalTables all point to
                    // ExternalKeys, which has no case here, so Create(ExternalKeys) returns null.
                    viewModel.NextAction = NavigationAction.ExternalKeys;
                    //Main page should not support the back button, from this page we can enter or leave the application
                    toolbar.IsBackButtonEnabled = false; 
                    break;
                case NavigationAction.Chat:
                    viewModel = new ChatPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.ChatDetails;
                    break;
                case NavigationAction.ChatDetails:
                    viewModel = new ChatDetailsViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.ExternalKeys; 
                    break;
                case NavigationAction.Status:
                    viewModel = new StatusPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.Status;
                    break;
                case NavigationAction.Details:
                    viewModel = new DetailsPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.Details;
                    break;
                case NavigationAction.Settings:
                    viewModel = new SettingsPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.ExternalKeys; 
                    break;
                case NavigationAction.EventsGroups:
                    viewModel = new EventsGroupsPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.Events;
                    break;
                case NavigationAction.Events:
                    viewModel = new EventsGroupPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.EventsDetails;
                    break;
                case NavigationAction.EventsDetails:
                    viewModel = new EventPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.ExternalKeys; 
                    break;
                case NavigationAction.Language:
                    viewModel = new LanguagePageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.Start;
                    break;
                case NavigationAction.Web:
                    viewModel = new WebPageViewModel(serviceAccessor);
                    viewModel.NextAction = NavigationAction.Main;
                    break;
                case NavigationAction.ExternalTables:
                    viewModel = new ExternalTablesViewModel(serviceAccessor);
                    viewModel.NextAction= NavigationAction.ExternalKeys;
                    break;
            }
            if(viewModel!=null)
            {
                // CurrentAction is set after the switch, so each case only picks the type and
                // NextAction. The toolbar gets copies of both enum values, and a later change to
                // the view model's NextAction does not update it.
                viewModel.CurrentAction = action;
                viewModel.ToolbarViewModel = toolbar;
                viewModel.ToolbarViewModel.CurrentAction = viewModel.CurrentAction;
                viewModel.ToolbarViewModel.NextAction = viewModel.NextAction;
            }
            // Null whenever no case matched, so callers must check before using the result.
            return viewModel;
        }
    }
}
