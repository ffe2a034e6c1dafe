/*
 * Keeps one prebuilt page for each navigation action and one popup for each popup action, and
 * moves between them on the Xamarin.Forms navigation stack of the application's main page and on
 * the Rg.Plugins.Popup stack. Initialize must run first to set the service accessor and theme
 * manager. InitializePages then builds every page and popup once, each bound to a view model from
 * the factories, and they stay until ResetActions disposes them and empties the registries.
 * Navigation calls set CurrentAction or CurrentPopupAction and call the target view model's
 * OnNavigatedFrom before the stack changes. A page's BackButtonPressed event runs
 * NotifyPreviousPageOnNavigatedFrom, which hands control back to the page below it, and most
 * navigation failures are logged rather than thrown.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Factories;
using EvlaTec.Interfaces.Factories;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Interfaces.ViewModels;
using EvlaTec.ViewModels.Base;
using EvlaTec.Views;
using EvlaTec.Views.Base;
using EvlaTec.Views.Popups;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Helpers
{
    /// <summary>
    /// Acts as the single registry and navigator for pages and popups, and holds the logical
    /// current and main actions separately from what the native stacks contain.
    /// </summary>
    public class NavigationManager : INavigationManager, IServiceAccessorInjectionTarget
    {
        /// <summary>
        /// Maps each action to one reusable page instance. The first registration for an action
        /// wins and later ones are ignored.
        /// </summary>
        private Dictionary<NavigationAction, PageViewBase> _navigationActions = new Dictionary<NavigationAction, PageViewBase>();
        /// <summary>
        /// Maps each popup action to one reusable popup instance, with the same
        /// first-registration-wins rule.
        /// </summary>
        private Dictionary<PopupNavigationAction, PopupPageViewBase> _popupNavigationActions = new Dictionary<PopupNavigationAction, PopupPageViewBase>();
        private ServiceAccessor _serviceAccessor;
        private ThemeManager _themeManager;
        /// <summary>
        /// Set by InitializePages and cleared by ResetActions, so pages are built only once between
        /// resets.
        /// </summary>
        private bool _isNavigationInitialized;

        /// <summary>
        /// Action that SetCurrentActionToForeground restores. It starts as Main until
        /// SetCurrentActionToBackground records another one.
        /// </summary>
        private NavigationAction _lastAction = NavigationAction.Main;

        /// <summary>
        /// Logical page the user is on. Navigation methods set it before the stack changes and
        /// restore it when the change throws.
        /// </summary>
        public NavigationAction CurrentAction { get; private set; }

        /// <summary>
        /// Root action chosen by InitializeNavigation. RemovePageParent never detaches the page
        /// registered for it.
        /// </summary>
        public NavigationAction MainAction { get; private set; }

        public PopupNavigationAction CurrentPopupAction { get; private set; }

        public IFactory<PageViewBase, NavigationAction> Factory { get; set; }

        /// <summary>
        /// Registers a page and subscribes to its back button exactly once, so the unsubscribe in
        /// DeleteAction stays balanced.
        /// </summary>
        public void AddAction(NavigationAction action, PageViewBase page)
        {
            if (!_navigationActions.ContainsKey(action))
            {
                _navigationActions.Add(action, page);
                // The event hands over the page's action, which the handler uses as the registry
                // key.
                page.BackButtonPressed += NotifyPreviousPageOnNavigatedFrom;
            }
        }

        /// <summary>
        /// With isDeletedFromStackOnly the page stays registered and subscribed and is only taken
        /// off its stack. An unregistered action is ignored.
        /// </summary>
        public void DeleteAction(NavigationAction action, bool isDeletedFromStackOnly)
        {
            PageViewBase currentPage = GetPage(action);
            if (currentPage == null)
                return;

            if (!isDeletedFromStackOnly)
            {
                _navigationActions.Remove(action);
                // Without this, back-button presses on a page that is no longer registered would
                // still reach this manager and fail on the registry lookup.
                currentPage.BackButtonPressed -= NotifyPreviousPageOnNavigatedFrom;
            }

            // Removal goes through the page's own Navigation, so the page is taken off whichever
            // stack it is on in both modes.
            currentPage.Navigation.RemovePage(currentPage);
        }

        /// <summary>
        /// Popups get no event subscription; a duplicate key is ignored.
        /// </summary>
        public void AddPopupAction(PopupNavigationAction action, PopupPageViewBase page)
        {
            if (!_popupNavigationActions.ContainsKey(action))
            {
                _popupNavigationActions.Add(action, page);
            }
        }

        public MainPageContainerView GetMainPageContainer(bool isConfigurationRequired)
        {
            return new MainPageContainerView(GetStartPage(isConfigurationRequired));
        }

        /// <summary>
        /// Goes through the accessor's NavigationManager rather than this instance, so Initialize
        /// must have run. The result is null when the chosen page is not registered.
        /// </summary>
        public PageViewBase GetStartPage(bool isConfigurationRequired)
        {
            PageViewBase startPage = null;

            if (isConfigurationRequired)
            {
                startPage = _serviceAccessor.NavigationManager.GetPage(NavigationAction.Language);
            }
            else
            {
                startPage = _serviceAccessor.NavigationManager.GetPage(_serviceAccessor.NavigationManager.MainAction);
            }

            return startPage;
        }

        /// <summary>
        /// Returns null for an unregistered action instead of throwing. DeleteAction,
        /// InitializePageViewModel and RemovePageParent rely on this.
        /// </summary>
        public PageViewBase GetPage(NavigationAction action)
        {
            PageViewBase currentPage = null;

            if (_navigationActions.ContainsKey(action))
            {
                currentPage = _navigationActions[action];
            }

            return currentPage;
        }

        /// <summary>
        /// Builds a new list from each page's BindingContext, so callers can iterate it while the
        /// registry changes. Null contexts pass through Cast, which is why the toolbar methods
        /// check for null.
        /// </summary>
        public List<ViewModelBase> GetAllViewModels()
        {
            List<ViewModelBase> viewModels = new List<ViewModelBase>();
            viewModels.AddRange(_navigationActions.Values.Select(p => p.BindingContext).Cast<ViewModelBase>());

            return viewModels;
        }

        public List<PopupViewModelBase> GetAllPopupViewModels()
        {
            List<PopupViewModelBase> viewModels = new List<PopupViewModelBase>();
            viewModels.AddRange(_popupNavigationActions.Values.Select(p => p.BindingContext).Cast<PopupViewModelBase>());

            return viewModels;
        }

        /// <summary>
        /// Unlike GetPage, the indexer throws KeyNotFoundException for an unregistered action. The
        /// null-conditional only guards a registered null page.
        /// </summary>
        public ViewModelBase GetPageViewModel(NavigationAction action)
        {
            return _navigationActions[action]?.ViewModel;
        }

        public PopupViewModelBase GetPopupViewModel(PopupNavigationAction popupAction)
        {
            return _popupNavigationActions[popupAction]?.ViewModel;
        }

        /// <summary>
        /// Pops that page's stack back to its root and only then sets CurrentAction. An
        /// unregistered action does nothing and logs nothing.
        /// </summary>
        public async Task GoToFirstAction(NavigationAction currentAction)
        {
            if (_navigationActions.ContainsKey(currentAction))
            {
                await _navigationActions[currentAction].Navigation.PopToRootAsync();
                CurrentAction = currentAction;
            }
        }

        /// <summary>
        /// Runs only when both actions are registered and nextAction differs from CurrentAction.
        /// Every rejection, including a request for the current action, goes to the same info log.
        /// </summary>
        public async Task GoToAction(NavigationAction currentAction, NavigationAction nextAction, object nextActionArgument)
        {
            if (_navigationActions.ContainsKey(currentAction)
                && _navigationActions.ContainsKey(nextAction)
                && nextAction != CurrentAction)
            {
                // Despite its name, this holds the target page for nextAction.
                PageViewBase currentPage = _navigationActions[nextAction];

                try
                {
                    // Set first so the view model sees the new current action during
                    // OnNavigatedFrom. The catch block restores it if anything below throws.
                    CurrentAction = nextAction;
                    // Passes the origin action and argument to the target view model. The flag is
                    // false here, while the back-button path passes true.
                    currentPage.ViewModel.OnNavigatedFrom(currentAction, nextActionArgument, false);

                    // A reused page already on the stack is taken out first, so the same instance
                    // never sits in the stack twice.
                    if (Application.Current.MainPage.Navigation.NavigationStack.Contains(currentPage))
                    {
                        Application.Current.MainPage.Navigation.RemovePage(currentPage);
                    }

                    // Clears the page's Parent, because Xamarin.Forms refuses to push a page that
                    // still has one. The main action's page is left alone.
                    RemovePageParent(nextAction);
                    // With the stack [Main, Overview], going Overview to Details gives [Main,
                    // Overview, Details]. Going back from Details to Overview then removes
                    // Overview and pushes it again, giving [Main, Details, Overview].
                    await Application.Current.MainPage.Navigation.PushAsync(currentPage);
                }
                catch (Exception ex)
                {
                    // Logs the three inputs and the exception message, wrapped in a new exception.
                    _serviceAccessor.EventLogger.Error(
                         new Exception($"{nameof(currentAction)}: {currentAction}; {nameof(nextAction)}: {nextAction}; {nameof(nextActionArgument)}: {nextActionArgument}; Ex: {ex.Message}"),
                         nameof(GoToAction));

                    CurrentAction = currentAction;
                }
            }
            else
            {
                _serviceAccessor.EventLogger.Info($"{nameof(GoToAction)} - There is no Page with key {currentAction} or {nextAction}", nameof(GoToAction));
            }
        }

        /// <summary>
        /// Pops only when the main stack holds more than one page. With a single page nothing
        /// changes and nothing is logged.
        /// </summary>
        public async Task GoBack(NavigationAction currentAction)
        {
            if (_navigationActions.ContainsKey(currentAction))
            {
                try
                {
                    PageViewBase currentPage = _navigationActions[currentAction];

                    if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                    {
                        // Set briefly to the page being left. NotifyPreviousPageOnNavigatedFrom
                        // then overwrites it with the previous page's action.
                        CurrentAction = currentAction;
                        // Called before the pop, while the leaving page is still on the stack. The
                        // handler finds the page below as the last PageViewBase other than this
                        // one.
                        NotifyPreviousPageOnNavigatedFrom(currentPage, currentAction);

                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
                catch (Exception ex)
                {
                    _serviceAccessor.EventLogger.Error(
                       new Exception($"{nameof(currentAction)}: {currentAction}; Ex: {ex.Message}"),
                       nameof(GoBack));

                    CurrentAction = currentAction;
                }
            }
            else
            {
                _serviceAccessor.EventLogger.Info($"{nameof(GoBack)} - There is no Page with key: {currentAction}", nameof(GoBack));
            }
        }

        /// <summary>
        /// Passes a null callback, which replaces any OnPopupClosed callback left by an earlier
        /// call.
        /// </summary>
        public async Task GoToPopupAction(PopupNavigationAction currentPopupAction, object nextActionArgument, NavigationAction currentNavigationAction = NavigationAction.None)
        {
            await GoToPopupAction(currentPopupAction, nextActionArgument, null, currentNavigationAction);
        }

        /// <summary>
        /// currentNavigationAction makes showing conditional: the popup appears only when it is
        /// None or equals CurrentAction.
        /// </summary>
        public async Task GoToPopupAction(PopupNavigationAction currentPopupAction, object nextActionArgument, Action Callback, NavigationAction currentNavigationAction = NavigationAction.None)
        {
            if (!_popupNavigationActions.ContainsKey(currentPopupAction))
            {
                _serviceAccessor.EventLogger.Info($"{nameof(GoBack)} - There is no Page with key: {currentPopupAction}", nameof(GoToPopupAction));
                return;
            }

            PopupPage currentPopup = _popupNavigationActions[currentPopupAction];

            try
            {
                // Set even when the push below is skipped because of the action filter or the
                // duplicate check.
                CurrentPopupAction = currentPopupAction;

                // A BindingContext that is not a PopupViewModelBase gives null here. The next line
                // then throws, and the catch block logs it.
                PopupViewModelBase currentPopupViewModel = ((PopupPage)currentPopup).BindingContext as PopupViewModelBase;
                // The page under the popup, CurrentAction, is passed as the source action.
                currentPopupViewModel.OnNavigatedFrom(CurrentAction, nextActionArgument);
                // Assigned on every call, so only the latest caller's callback is kept.
                currentPopupViewModel.OnPopupClosed = Callback;

                // When a different page action is named, the view model is still prepared but
                // nothing is pushed.
                if (currentNavigationAction == NavigationAction.None || currentNavigationAction == CurrentAction)
                {
                    // Duplicates are detected by exact runtime type. Each registered popup is
                    // built as a distinct class, so a popup already shown is not pushed a second
                    // time.
                    if (PopupNavigation.Instance.PopupStack.Where(p => p.GetType() == currentPopup.GetType()).Count() == 0)
                    {
                        await PopupNavigation.Instance.PushAsync(currentPopup, true);
                    }
                }
            }
            catch (Exception ex)
            {
                _serviceAccessor.EventLogger.Error(
                            new Exception($"{nameof(currentPopupAction)}: {currentPopupAction}; {nameof(nextActionArgument)}: {nextActionArgument}; Ex: {ex.Message}"),
                            nameof(GoToPopupAction));
            }
        }

        /// <summary>
        /// Both keys must be registered. The previous page's view model is told it came back from
        /// NavigationAction.Popup before the popup closes.
        /// </summary>
        public async Task GoBackFromPopup(NavigationAction previousAction, PopupNavigationAction currentPopup, object nextActionArgument)
        {
            if (_popupNavigationActions.ContainsKey(currentPopup) && _navigationActions.ContainsKey(previousAction))
            {
                PageViewBase previousPage = _navigationActions[previousAction];

                try
                {
                    CurrentAction = previousAction;
                    CurrentPopupAction = PopupNavigationAction.None;
                    previousPage.ViewModel.OnNavigatedFrom(NavigationAction.Popup, nextActionArgument, false);
                    // Pops the top of the popup stack, whichever popup that is, not necessarily
                    // the one named by currentPopup.
                    await PopupNavigation.Instance.PopAsync(true);
                }
                catch (Exception ex)
                {
                    _serviceAccessor.EventLogger.Error(
                           new Exception($"{nameof(previousAction)}: {previousAction}; {nameof(currentPopup)}: {currentPopup}; {nameof(nextActionArgument)}: {nextActionArgument}; Ex: {ex.Message}"),
                           nameof(GoBackFromPopup));
                }
            }
            else
            {
                _serviceAccessor.EventLogger.Info($"{nameof(GoBack)} - There is no Page with key: {previousAction}", nameof(GoBackFromPopup));
            }
        }

        /// <summary>
        /// Does no registry check. currentPopup appears only in the log, and the top popup is
        /// popped.
        /// </summary>
        public async Task ClosePopup(PopupNavigationAction currentPopup, bool isAnimated)
        {
            try
            {
                // Cleared before the pop, so it stays None even when the pop throws.
                CurrentPopupAction = PopupNavigationAction.None;
                await PopupNavigation.Instance.PopAsync(isAnimated);
            }
            catch (Exception ex)
            {
                _serviceAccessor.EventLogger.Error(
                            new Exception($"{nameof(currentPopup)}; {nameof(currentPopup)}: {currentPopup}; Ex: {ex.Message}"),
                            nameof(ClosePopup));
            }
        }

        /// <summary>
        /// Keeps the root (index 0) and the top page, and removes everything in between. The loop
        /// runs downward so the remaining indices stay valid.
        /// </summary>
        public void ClearNavigationStackBetweenCurrentAndRoot(NavigationAction action)
        {
            if (_navigationActions.ContainsKey(action))
            {
                PageViewBase currentPage = _navigationActions[action];

                // With the stack [Main, A, B, C] the count is 4. i=2 removes B and i=1 removes A,
                // leaving [Main, C]. A stack of two or fewer pages is left unchanged.
                for (int i = currentPage.Navigation.NavigationStack.Count - 2; i >= 1; i--)
                {
                    currentPage.Navigation.RemovePage(currentPage.Navigation.NavigationStack[i]);
                }
            }
        }

        /// <summary>
        /// Must run before any method that logs, builds pages or reads the accessor.
        /// </summary>
        public void Initialize(ServiceAccessor accessor)
        {
            _serviceAccessor = accessor;
            _themeManager = new ThemeManager();
        }

        /// <summary>
        /// Replaces a registered page's view model with a fresh one from a new factory and copies
        /// the online flag to its toolbar. An unregistered action is a no-op.
        /// </summary>
        public void InitializePageViewModel(NavigationAction action, bool isOnline)
        {
            PageViewModelFactory pageViewModelFactory = new PageViewModelFactory();
            PageViewBase page = GetPage(action);

            if (page != null)
            {
                page.ViewModel = pageViewModelFactory.Create(action, _serviceAccessor);
                page.ViewModel.ToolbarViewModel.IsOnline = isOnline;
            }
        }

        /// <summary>
        /// Opening Main first resets a Chat or Overview main action and enables the toolbars. Any
        /// other action disables them. MainAction is updated last, so the checks above see the
        /// previous value.
        /// </summary>
        public void InitializeNavigation(NavigationAction actionToOpen)
        {
            if (actionToOpen == NavigationAction.Main)
            {
                if (MainAction != NavigationAction.Main)
                {
                    SetNavigationToDefault();
                }

                EnableToolbarNavigation();
            }
            else
            {
                DisableToolbarNavigation();
            }

            MainAction = actionToOpen;
        }

        public void InitializePages()
        {
            // Runs on every call, ahead of the guard. Pages are built, and take CurrentTheme, only
            // on the first call after construction or after ResetActions.
            _themeManager.LoadTheme();

            if (_isNavigationInitialized)
            {
                return;
            }

            PageViewModelFactory pageViewModelFactory = new PageViewModelFactory();
            PopupViewModelFactory popupViewModelFactory = new PopupViewModelFactory();

            InitializePages(pageViewModelFactory);
            InitializePopupPages(popupViewModelFactory);

            _isNavigationInitialized = true;
        }

        /// <summary>
        /// Only Chat or Overview is reset. Their page's Parent must be cleared here because
        /// RemovePageParent skips the main action, and the page could not be pushed later while
        /// still parented.
        /// </summary>
        public void SetNavigationToDefault()
        {
            if (MainAction == NavigationAction.Chat || MainAction == NavigationAction.Overview)
            {
                _navigationActions[MainAction].Parent = null;
                MainAction = NavigationAction.Main;
            }
        }

        /// <summary>
        /// Turns the menu on for every view model. It only ever sets the notification indicator to
        /// true; DisableToolbarNavigation is what clears it.
        /// </summary>
        public void EnableToolbarNavigation()
        {
            foreach (ViewModelBase currentViewModel in GetAllViewModels())
            {
                if (currentViewModel != null)
                {
                    currentViewModel.ToolbarViewModel.IsMenuButtonEnabled = true;

                    // Counts are read again for each view model. For example, 0 message and 2
                    // route notifications sum to 2 and switch the indicator on.
                    if (_serviceAccessor.NotificationManager.GetMessageNotifications().Count + _serviceAccessor.NotificationManager.GetRouteNotifications().Count > 0)
                    {
                        currentViewModel.ToolbarViewModel.IsNotificationIndicatorActive = true;
                    }
                    // The back button is switched only for view models whose action is Overview or
                    // Chat, which can also serve as the main action.
                    if (currentViewModel.CurrentAction == NavigationAction.Overview || currentViewModel.CurrentAction == NavigationAction.Chat)
                    {
                        currentViewModel.ToolbarViewModel.IsBackButtonEnabled = true;
                    }
                }
            }
        }

        public void DisableToolbarNavigation()
        {
            foreach (ViewModelBase currentViewModel in GetAllViewModels())
            {
                if (currentViewModel != null)
                {
                    currentViewModel.ToolbarViewModel.IsMenuButtonEnabled = false;
                    currentViewModel.ToolbarViewModel.IsNotificationIndicatorActive = false;
                    if (currentViewModel.CurrentAction == NavigationAction.Overview || currentViewModel.CurrentAction == NavigationAction.Chat)
                    {
                        currentViewModel.ToolbarViewModel.IsBackButtonEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clears every view model that implements IClearable, not just the given action's, and
        /// then trims the stack around that action's page.
        /// </summary>
        public void ClearActions(NavigationAction action)
        {
            var _clearableViewModels = GetAllViewModels().OfType<IClearable>();

            foreach (IClearable viewModel in _clearableViewModels)
            {
                viewModel.Clear();
            }

            ClearNavigationStackBetweenCurrentAndRoot(action);
        }

        /// <summary>
        /// Lists are taken before anything is disposed. View models are disposed before their
        /// pages, and the registries are emptied last. Resetting the flag lets the next
        /// InitializePages rebuild everything.
        /// </summary>
        public void ResetActions()
        {
            List<ViewModelBase> allViewModels = GetAllViewModels();
            List<PopupViewModelBase> popups = GetAllPopupViewModels();

            CurrentAction = NavigationAction.None;
            CurrentPopupAction = PopupNavigationAction.None;

            allViewModels.ForEach(p => p.Dispose());
            popups.ForEach(p => p.Dispose());

            _navigationActions.Values.ForEach(p => p.Dispose());
            _popupNavigationActions.Values.ForEach(p => p.Dispose());

            _navigationActions.Clear();
            _popupNavigationActions.Clear();

            _isNavigationInitialized = false;
        }

        /// <summary>
        /// Detaches the current page unless it is the main one, remembers its action, and marks the
        /// app as in the background.
        /// </summary>
        public void SetCurrentActionToBackground()
        {
            RemovePageParent(CurrentAction);
            _lastAction = CurrentAction;
            CurrentAction = NavigationAction.None_Background;
        }

        public void SetCurrentActionToForeground()
        {
            CurrentAction = _lastAction;
        }

        /// <summary>
        /// Unlike SetCurrentActionToForeground, this leaves _lastAction untouched.
        /// </summary>
        public void SetActionToForeground(NavigationAction action)
        {
            CurrentAction = action;
        }

        /// <summary>
        /// Uses the throwing indexer lookup, so all five actions must be registered, as they are
        /// after InitializePages.
        /// </summary>
        public void SetMainActionsBusyStatus(bool isBusy)
        {
            GetPageViewModel(NavigationAction.Main).IsBusy = isBusy;
            GetPageViewModel(NavigationAction.Chat).IsBusy = isBusy;
            GetPageViewModel(NavigationAction.Overview).IsBusy = isBusy;
            GetPageViewModel(NavigationAction.Pending).IsBusy = isBusy;
            GetPageViewModel(NavigationAction.TourHistory).IsBusy = isBusy;
        }

        /// <summary>
        /// The main action's page is never detached, so the root of the stack stays attached. An
        /// unregistered action is ignored.
        /// </summary>
        private void RemovePageParent(NavigationAction action)
        {
            if (action != MainAction)
            {
                PageViewBase page = GetPage(action);
                if (page != null)
                {
                    page.Parent = null;
                }
            }
        }

        /// <summary>
        /// Serves both the page back-button event and GoBack, and catches and logs every failure,
        /// including an unregistered action key.
        /// </summary>
        private void NotifyPreviousPageOnNavigatedFrom(object source, NavigationAction action)
        {
            try
            {
                PageViewBase currentPage = _navigationActions[action];
                // Takes the topmost page on the stack other than the leaving one. With the stack
                // [Main, Overview, Details] and action Details, this gives Overview.
                PageViewBase previousPage = Application.Current.MainPage.Navigation.NavigationStack.OfType<PageViewBase>().LastOrDefault(s => s != currentPage);
                bool isLastPage = Application.Current.MainPage.Navigation.NavigationStack.Count <= 1;

                if (previousPage != null)
                {
                    // Takes the previous page's own action from its view model, then passes along
                    // the leaving page's NextActionArgument.
                    CurrentAction = previousPage.ViewModel.CurrentAction;
                    previousPage.ViewModel.OnNavigatedFrom(action, currentPage.ViewModel.NextActionArgument, true);
                }
                else if (isLastPage && action != MainAction)
                {
                    RemovePageParent(action);
                }
            }
            catch (Exception ex)
            {
                _serviceAccessor.EventLogger.Error(ex, "NavigationManager");
            }
        }

        #region [Private methods]

        /// <summary>
        /// Builds sixteen pages, each with a view model from the factory and the theme loaded in
        /// InitializePages. Registration order does not matter because lookups are by key.
        /// </summary>
        private void InitializePages(PageViewModelFactory pageViewModelFactory)
        {
            LanguagePageView languagePageView = new LanguagePageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Language, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            StartPageView startPageView = new StartPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Start, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            MainPageView mainPageView = new MainPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Main, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            OverviewPageView overviewPageView = new OverviewPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Overview, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            PendingPageView pendingPageView = new PendingPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Pending, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            TourHistoryPageView tourHistoryPageView = new TourHistoryPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.TourHistory, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            ChatPageView chatPageView = new ChatPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Chat, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            ChatDetailsPageView chatDetailsPageView = new ChatDetailsPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.ChatDetails, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            StatusPageView statusPageView = new StatusPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Status, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            SettingsPageView settingsPageView = new SettingsPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Settings, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            EventsGroupsPageView eventsGroupsPageView = new EventsGroupsPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.EventsGroups, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            EventsGroupPageView eventsGroupPageView = new EventsGroupPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.EventsGroup, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            EventPageView eventPageView = new EventPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Event, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            DetailsPageView detailsPageView = new DetailsPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Details, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            WebPageView webPageView = new WebPageView
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.Web, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            ExternalTablesPage externalTablesPage = new ExternalTablesPage
            {
                BindingContext = pageViewModelFactory.Create(NavigationAction.ExternalTables, _serviceAccessor),
                Theme = _themeManager.CurrentTheme
            };

            // Registration goes through AddAction, so each page's back button is wired up. The
            // registry is empty after construction or ResetActions, so every add succeeds.
            AddAction(NavigationAction.Language, languagePageView);
            AddAction(NavigationAction.Start, startPageView);
            AddAction(NavigationAction.Main, mainPageView);
            AddAction(NavigationAction.Overview, overviewPageView);
            AddAction(NavigationAction.Chat, chatPageView);
            AddAction(NavigationAction.Status, statusPageView);
            AddAction(NavigationAction.Details, detailsPageView);
            AddAction(NavigationAction.Settings, settingsPageView);
            AddAction(NavigationAction.EventsGroups, eventsGroupsPageView);
            AddAction(NavigationAction.EventsGroup, eventsGroupPageView);
            AddAction(NavigationAction.Event, eventPageView);
            AddAction(NavigationAction.ChatDetails, chatDetailsPageView);
            AddAction(NavigationAction.Pending, pendingPageView);
            AddAction(NavigationAction.TourHistory, tourHistoryPageView);
            AddAction(NavigationAction.Web, webPageView);
            AddAction(NavigationAction.ExternalTables, externalTablesPage);
        }

        /// <summary>
        /// Builds seven popups without a theme. HtmlMessageBox receives its view model through its
        /// constructor instead of a BindingContext initializer.
        /// </summary>
        private void InitializePopupPages(PopupViewModelFactory popupViewModelFactory)
        {
            WebAPIConfiguratorPageView webAPIConfiguratorPageView = new WebAPIConfiguratorPageView
            {
                BindingContext = popupViewModelFactory.Create(PopupNavigationAction.WebAPIConfigurator, _serviceAccessor)
            };

            LicensePlateEditorView licensePlateEditorView = new LicensePlateEditorView
            {
                BindingContext = popupViewModelFactory.Create(PopupNavigationAction.LicensePlateEditor, _serviceAccessor)
            };

            PhotoViewerPageView photoViewerPageView = new PhotoViewerPageView
            {
                BindingContext = popupViewModelFactory.Create(PopupNavigationAction.PhotoViewer, _serviceAccessor)
            };

            MenuPageView menuPageView = new MenuPageView
            {
                BindingContext = popupViewModelFactory.Create(PopupNavigationAction.MenuPopup, _serviceAccessor)
            };

            SignatureEditorView signatureEditorView = new SignatureEditorView
            {
                BindingContext = popupViewModelFactory.Create(PopupNavigationAction.SignatureEditor, _serviceAccessor)
            };

            MessageBox messageBox = new MessageBox
            {
                BindingContext = popupViewModelFactory.Create(PopupNavigationAction.MessageBox, _serviceAccessor)
            };

            HtmlMessageBox htmlMessageBox = new HtmlMessageBox(popupViewModelFactory.Create(PopupNavigationAction.HtmlMessageBox, _serviceAccessor));

            AddPopupAction(PopupNavigationAction.WebAPIConfigurator, webAPIConfiguratorPageView);
            AddPopupAction(PopupNavigationAction.LicensePlateEditor, licensePlateEditorView);
            AddPopupAction(PopupNavigationAction.PhotoViewer, photoViewerPageView);
            AddPopupAction(PopupNavigationAction.MenuPopup, menuPageView);
            AddPopupAction(PopupNavigationAction.SignatureEditor, signatureEditorView);
            AddPopupAction(PopupNavigationAction.MessageBox, messageBox);
            AddPopupAction(PopupNavigationAction.HtmlMessageBox, htmlMessageBox);
        }

        #endregion
    }
}
