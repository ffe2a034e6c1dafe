/*
 * Runs the app's lifecycle: it registers and runs the BLL, service and client assembly
 * initializers through Xamarin.Forms DependencyService, resolves the shared managers, then starts
 * and stops connectivity, background services, page templates, notifications and navigation.
 * InitializeAssemblies must run first, because every manager property stays null until it does,
 * and InitializeLocalization reads LocalizationManager. _isConfigurationRequired is the shared
 * state: it is set from the stored user and web API, cleared by a full StartApplication(), and set
 * again by StopApplication, which also makes StartApplication(NavigationAction) do nothing until
 * the next full start.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Autofac;

using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.BLL;
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.Models;
using EvlaTec.Core.Services;
using EvlaTec.Core.Services.Handlers;
using EvlaTec.Core.Services.Firebase;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Localizations;

using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;

using EvlaTec.Views.Base;
using EvlaTec.ViewModels.Pages;
using EvlaTec.ViewModels.Base;

namespace EvlaTec.Helpers
{
    public class ApplicationRuntimeManager : IApplicationRuntimeManager
    {
        /// <summary>
        /// True when InitializeAssemblies finds no user ID or no current web API, and again after
        /// StopApplication; it becomes false only after StartApplication() has navigated to the
        /// start page.
        /// </summary>
        private bool _isConfigurationRequired;

        public ApplicationRuntimeManager()
        {

        }

        public bool IsConfigurationRequired
        {
            get { return _isConfigurationRequired; }
        }

        /// <summary>
        /// These manager properties are assigned only in InitializeAssemblies, so any lifecycle
        /// method called before it throws a NullReferenceException.
        /// </summary>
        private WebApiBLL WebApiBLL { get; set; }

        private EventsBLL EventsBLL { get; set; }

        private ICultureInfoManager CultureInfoManager { get; set; }

        private ILocalizationManager LocalizationManager { get; set; }

        private INotificationManager NotificationManager { get; set; }

        private INavigationManager NavigationManager { get; set; }

        private ITemplateManager TemplateManager { get; set; }

        private IDialogManager DialogManager { get; set; }

        public void InitializeAssemblies()
        {
            // Each type is registered before it is fetched; GlobalInstance hands back one shared
            // instance per type, so later lookups anywhere in the app get these same objects.
            DependencyService.Register<BllAssemblyInitializer>();
            DependencyService.Register<EvlaTec.Core.Services.Core.ServiceAssemblyInitializer>();
            DependencyService.Register<ClientAssemblyInitializer>();

            var bllInitializer = DependencyService.Get<BllAssemblyInitializer>(DependencyFetchTarget.GlobalInstance);
            var serviceInitializer = DependencyService.Get<EvlaTec.Core.Services.Core.ServiceAssemblyInitializer>(DependencyFetchTarget.GlobalInstance);
            var clientInitializer = DependencyService.Get<ClientAssemblyInitializer>(DependencyFetchTarget.GlobalInstance);

            // The IsInitialized checks let InitializeAssemblies run again after a logout without
            // re-running an initializer that still reports itself initialized. The order is BLL,
            // then services, then client, and the client initializer is the one that registers
            // ServiceAccessor and the managers fetched below.
            if (!bllInitializer.IsInitialized)
            {
                bllInitializer.Initialize();
            }

            if (!serviceInitializer.IsInitialized)
            {
                serviceInitializer.Initialize();
            }

            if (!clientInitializer.IsInitialized)
            {
                clientInitializer.Initialize();
            }

            var accessor = DependencyService.Get<ServiceAccessor>(DependencyFetchTarget.GlobalInstance);
            // The runtime manager is set on every call, even when the accessor is already
            // initialized and Initialize is skipped.
            accessor.SetRuntimeManager(this);
            if (!accessor.IsInitialized)
            {
                accessor.Initialize();
            }

            WebApiBLL = DependencyService.Get<WebApiBLL>(DependencyFetchTarget.GlobalInstance);
            // Requests the web API layer reports as unauthorized are routed to
            // __HandleUnauthorized, which leads to a forced logout.
            WebApiBLL.UnauthorizedRequestHandler = __HandleUnauthorized;
            EventsBLL = DependencyService.Get<EventsBLL>(DependencyFetchTarget.GlobalInstance);
            CultureInfoManager = DependencyService.Get<ICultureInfoManager>(DependencyFetchTarget.GlobalInstance);

            NotificationManager = DependencyService.Get<INotificationManager>(DependencyFetchTarget.GlobalInstance);
            NavigationManager = DependencyService.Get<INavigationManager>(DependencyFetchTarget.GlobalInstance);
            TemplateManager = DependencyService.Get<ITemplateManager>(DependencyFetchTarget.GlobalInstance);
            LocalizationManager = DependencyService.Get<ILocalizationManager>(DependencyFetchTarget.GlobalInstance);
            DialogManager = DependencyService.Get<IDialogManager>(DependencyFetchTarget.GlobalInstance);

            // For example, an empty UserID with a current web API still yields true, as does a
            // user ID with no current web API.
            _isConfigurationRequired = WebApiBLL.UserID.IsNullOrEmpty() || WebApiBLL.CurrentWebApi == null;
        }

        public void DisposeAssemblies()
        {
            // Only the BLL initializer is disposed here; the service and client initializers are
            // not touched.
            DependencyService.Get<BllAssemblyInitializer>(DependencyFetchTarget.GlobalInstance).Dispose();
        }

        public void InitializeLocalization()
        {
            // Outside iOS and Android the saved culture is not applied and the resources keep
            // their current culture.
            if (Device.RuntimePlatform != Device.iOS && Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            // GetSavedCulture falls back to the device culture when nothing is saved or the saved
            // name is not supported; SetCulture then also stores that culture's name back in
            // Settings.
            var culture = LocalizationManager.GetSavedCulture();
            AppSpedResources.Culture = culture;
            LocalizationManager.SetCulture(culture);
        }

        /// <summary>
        /// Full first start: connectivity is initialized before services start, and the Overview
        /// view model is initialized before StartCaching casts and loads it. Templates are built
        /// from the current web API, notifications start, and the configuration flag is cleared
        /// only after start-page navigation has completed.
        /// </summary>
        public async Task StartApplication()
        {
            await InitializeConnectivityService();
            StartServices();
            NavigationManager.InitializePageViewModel(NavigationAction.Overview, true);
            StartCaching();

            TemplateManager.Initialize(WebApiBLL.CurrentWebApi, NavigationManager);
            TemplateManager.SetPageTemplates();

            NotificationManager.StartListening();
            NotificationManager.RestoreForegroundNotifications();

            await __NavigateToStartPage();
            _isConfigurationRequired = false;
        }

        public async Task StartApplication(NavigationAction action)
        {
            // While configuration is required this overload does nothing, so it cannot run before
            // a full StartApplication() has succeeded.
            if (IsConfigurationRequired)
            {
                return;
            }

            // Main actions are marked busy while connectivity, the web API reconnect, service
            // start and templates run, and are released before caching.
            NavigationManager.SetMainActionsBusyStatus(true);
            await InitializeConnectivityService();
            await WebApiBLL.ReconnectWithWebApi();
            StartServices();

            TemplateManager.Initialize(WebApiBLL.CurrentWebApi, NavigationManager);
            TemplateManager.SetPageTemplates();

            NavigationManager.SetMainActionsBusyStatus(false);

            // Caching is started only when the app starts on the Main action.
            if (action == NavigationAction.Main)
            {
                StartCaching();
            }
        }

        public async Task StopApplication()
        {
            // Services are stopped first, before navigation state, templates, data caches and the
            // culture are reset.
            await StopServices();

            NavigationManager.ResetActions();
            TemplateManager.ClearTemplates();

            NotificationManager.StopListening();

            WebApiBLL.ClearDatacache();
            EventsBLL.ClearCachedEventsGroup();

            // The culture returns to the device default, which also overwrites the culture name
            // saved in Settings on iOS and Android.
            LocalizationManager.SetCulture(LocalizationManager.GetDefaultCulture());
            DynamicResourceLoader.Instance.Dispose();

            DisposeAssemblies();

            // Setting the flag makes Logout build the configuration variant of the main page
            // container and makes StartApplication(NavigationAction) a no-op.
            _isConfigurationRequired = true;
        } 

        public void StartCaching()
        {
            // Each view model is cast to its concrete type, so an InvalidCastException follows if
            // the navigation manager returns a different type for that action.
            var main = (OverviewPageViewModelBase)NavigationManager.GetPageViewModel(NavigationAction.Overview);
            var chat = (ChatPageViewModel)NavigationManager.GetPageViewModel(NavigationAction.Chat);
            var tourHistory = (TourHistoryViewModel)NavigationManager.GetPageViewModel(NavigationAction.TourHistory);
            var pending = (PendingPageViewModel)NavigationManager.GetPageViewModel(NavigationAction.Pending);

            // The overview view model loads only when a tour number is cached; with CachedTourNo
            // null it is skipped, while chat, tour history and pending still load.
            if (WebApiBLL.CurrentWebApi.CachedTourNo.HasValue)
            {
                main.TourNo = WebApiBLL.CurrentWebApi.CachedTourNo;
                main.LoadData(false);
            } 

            chat.LoadData();
            tourHistory.LoadData();
            pending.LoadData();
        }

        public async Task Logout()
        {
            // The App instance is fetched before teardown; after StopApplication the flag is true,
            // so GetMainPageContainer receives true.
            var app = GetAppInstance();

            await StopApplication();

            NavigationManager.InitializePages();
            app.MainPage = NavigationManager.GetMainPageContainer(_isConfigurationRequired);
        }

        public async Task ExecuteStartActions()
        {
            // The main action is put in the foreground before the restart, and StartApplication
            // then starts caching only if that action is Main.
            NavigationManager.SetActionToForeground(NavigationManager.MainAction);
            await StartApplication(NavigationManager.MainAction);

            NotificationManager.StartListening();
            NotificationManager.RemoveBackgroundNotifications();
            NotificationManager.RestoreForegroundNotifications();
        }

        public void ExecuteSleepActions()
        {
            NavigationManager.SetCurrentActionToBackground();
        }

        public void ExecuteResumeActions()
        {
            NavigationManager.SetCurrentActionToForeground();

            NotificationManager.RemoveBackgroundNotifications();
            NotificationManager.RestoreForegroundNotifications();
            NotificationManager.NotifyMainViewModel();
        }

        public App GetAppInstance()
        {
            // The cast throws if Application.Current is not this app's App class.
            return (App)Application.Current;
        }

        public async Task InitializeConnectivityService()
        {
            var connectivityService = DependencyService.Get<IWebApiConnectivity>(DependencyFetchTarget.GlobalInstance);
            // Awaited so that connectivity is ready before callers start services or reconnect to
            // the web API.
            await connectivityService.InitAsync();
        }

        public void StartServices()
        {
            DependencyService.Get<IBackgroundService>(DependencyFetchTarget.GlobalInstance).Start();

            // Firebase and user-activity detection start on the thread pool without being awaited,
            // so StartServices returns before they are running.
            Task.Run(() =>
            {
                DependencyService.Get<FirebaseNotificationsService>(DependencyFetchTarget.GlobalInstance).Start();
                DependencyService.Get<IUserActivityDetectionService>(DependencyFetchTarget.GlobalInstance).StartService();
            });
        }

        public async Task StopServices()
        {
            DependencyService.Get<IBackgroundService>(DependencyFetchTarget.GlobalInstance).Stop();

            // Unlike StartServices, this work is awaited, so StopApplication continues only after
            // the geolocation listener, Firebase, connectivity and activity detection are stopped.
            // Connectivity is disposed here and set up again by InitializeConnectivityService on
            // the next start.
            await Task.Run(() =>
            {
                DependencyService.Get<GeolocationListenerServiceHandler>(DependencyFetchTarget.GlobalInstance).Stop();
                DependencyService.Get<FirebaseNotificationsService>(DependencyFetchTarget.GlobalInstance).Stop();
                DependencyService.Get<IWebApiConnectivity>(DependencyFetchTarget.GlobalInstance).Dispose();
                DependencyService.Get<IUserActivityDetectionService>(DependencyFetchTarget.GlobalInstance).StopService();
            });
        }

        private void __HandleUnauthorized()
        {
            // The forced-logout alert receives Logout as its callback.
            DialogManager.DisplayForcedLogoutAlert(() =>
            {
                Logout();
            });
        }

        private async Task __NavigateToStartPage()
        {
            // Goes from the Welcome action to Main, then deletes the Welcome, TourLoader and
            // Configuration actions now that setup is finished.
            await NavigationManager.GoToAction(NavigationAction.Welcome, NavigationAction.Main);

            NavigationManager.DeleteAction(NavigationAction.Welcome);
            NavigationManager.DeleteAction(NavigationAction.TourLoader);
            NavigationManager.DeleteAction(NavigationAction.Configuration, true);
        }
    }
}
