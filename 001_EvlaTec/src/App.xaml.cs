/*
 * Sets up the Xamarin.Forms application. The constructor builds the helper managers, prepares
 * localization and navigation for the requested screen, then wraps the chosen start page in a
 * container as the main page. The start, sleep and resume lifecycle events are passed on to the
 * runtime manager.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec
{
    public partial class App : Application
    {
        /// <summary>
        /// Without a chosen screen, the app opens on the main page.
        /// </summary>
        public App() : this(NavigationAction.Main)
        {
        }

        /// <summary>
        /// The requested action goes to the navigation manager before its pages are built.
        /// </summary>
        public App(NavigationAction actionToOpen)
        {
            Initialize(actionToOpen);
        }

        #region [ PROPERTIES ]

        private IApplicationRuntimeManager ApplicationRuntimeManager { get; set; }

        private INavigationManager NavigationManager { get; set; }

        private INotificationManager NotificationManager { get; set; }

        private ILocalizationManager LocalizationManager { get; set; }
        #endregion

        #region [ PROTECTED ]

        /// <summary>
        /// The override must return void, so the caller of OnStart does not wait for the awaited
        /// start actions.
        /// </summary>
        protected override async void OnStart()
        {
            await ApplicationRuntimeManager.ExecuteStartActions();
        }

        protected override void OnSleep()
        {
            ApplicationRuntimeManager.ExecuteSleepActions();
            base.OnSleep();
        }

        protected override void OnResume()
        {
            ApplicationRuntimeManager.ExecuteResumeActions();
            base.OnResume();
        }
        #endregion

        #region [ PRIVATE ]

        /// <summary>
        /// The manager properties stay null until InitializeDependencies runs, so it must come
        /// before any manager call.
        /// </summary>
        private void Initialize(NavigationAction actionToOpen)
        {
            InitializeComponent();
            InitializeDependencies();
            ApplicationRuntimeManager.InitializeLocalization();
            NavigationManager.InitializeNavigation(actionToOpen);
            NavigationManager.InitializePages();
            // The start page depends on whether the runtime manager reports that configuration is
            // still required.
            MainPage = new MainPageContainerView(NavigationManager.GetStartPage(ApplicationRuntimeManager.IsConfigurationRequired));
        }

        private void InitializeDependencies()
        {
            // This manager is created directly rather than through DependencyService. Its
            // InitializeAssemblies call runs before the three lookups below.
            ApplicationRuntimeManager = new Helpers.ApplicationRuntimeManager();
            ApplicationRuntimeManager.InitializeAssemblies();
            NavigationManager = DependencyService.Get<INavigationManager>();
            NotificationManager = DependencyService.Get<INotificationManager>();
            LocalizationManager = DependencyService.Get<ILocalizationManager>();
        }
        #endregion
    }
}
