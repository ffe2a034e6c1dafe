/*
 * Fetches the app's managers, business-layer objects and platform services from DependencyService
 * into properties, then passes this same accessor to five managers so they can reach everything
 * else through it. Initialize assigns every property first and only then initializes the managers,
 * so a manager can read any other property during its own Initialize. It also links server
 * connectivity changes to the online flag of every open page's toolbar. ApplicationRuntimeManager
 * is not fetched here and is set only through SetRuntimeManager.
 */
using System.Linq;
using Xamarin.Forms;

using EvlaTec.Core.BLL;
using EvlaTec.Core.BLL.Chat;
using EvlaTec.Core.BLL.Shipment;
using EvlaTec.Core.BLL.Station;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Core.Services;

using EvlaTec.Interfaces.Helpers;

namespace EvlaTec.Helpers
{
    /// <summary>
    /// One place from which view models and managers reach the app's managers, the business layer
    /// and the platform services. Everything is fetched from DependencyService under the same key
    /// type the rest of the code uses, so each one is the shared instance.
    /// </summary>
    public class ServiceAccessor
    {
        /// <summary>
        /// Turns true only as the last step of Initialize, so it stays false if any fetch or
        /// manager initialization throws first.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public IApplicationRuntimeManager ApplicationRuntimeManager { get; private set; }
        public INavigationManager NavigationManager { get; private set; }
        public ILocalizationManager LocalizationManager { get; private set; }
        public INotificationManager NotificationManager { get; private set; }
        public IDialogManager DialogManager { get; private set; }
        public ISystemManager SystemManager { get; private set; }
        public ITemplateManager TemplateManager { get; private set; }
        public ShipmentStatusHelper ShipmentStatusHelper { get; private set; }
        public GetPhotoAsByteArray PhotoHelper { get; private set; }

        public IDataSharing SharingHelper { get; private set; }
        public INotificationLauncher NotificationLauncher { get; private set; }
        public ICultureInfoManager Localizator { get; private set; }
        public IEventLogger EventLogger { get; private set; }
        public GeolocationListenerService GeolocationService { get; private set; }
        public IWebApiConnectivity WebApiConnectivity { get; private set; }

        public WebApiBLL WebApiBLL { get; private set; }
        public ShipmentBLL ShipmentBLL { get; private set; }
        public ShipmentHistoryBLL ShipmentHistoryBLL { get; private set; }
        public StationBLL StationBLL { get; private set; }
        public ShipmentStatusBLL StatusBLL { get; private set; }
        public ShipmentTruckAndTrailerBLL TruckAndTrailerBLL { get; private set; }
        public ChatBLL ChatBLL { get; private set; }
        public ChatMessagesBLL ChatMessageBLL { get; private set; }
        public EventsBLL EventsBLL { get; private set; }
        public PendingShipmentBLL PendingShipmentBLL { get; private set; }
        public ShipmentDocumentStateBLL ShipmentDocumentStateBLL { get; private set; }
        public DiagnosticWebApiBll DiagnosticWebApiBLL { get; private set; }

        /// <summary>
        /// Initialize never assigns this property, so it stays null until this method is called,
        /// whether before or after Initialize.
        /// </summary>
        public void SetRuntimeManager(IApplicationRuntimeManager runtimeManager)
        {
            ApplicationRuntimeManager = runtimeManager;
        }

        /// <summary>
        /// The localization manager is initialized first, because it creates the resource loader
        /// that the other managers and every page read.
        /// </summary>
        public void Initialize()
        {
            // Every property is assigned before any manager's Initialize runs below, so a manager
            // initialized early can already read properties that belong to managers initialized
            // after it.
            NavigationManager = DependencyService.Get<INavigationManager>();
            LocalizationManager = DependencyService.Get<ILocalizationManager>();
            NotificationManager = DependencyService.Get<INotificationManager>();
            DialogManager = DependencyService.Get<IDialogManager>();
            SystemManager = DependencyService.Get<ISystemManager>();
            TemplateManager = DependencyService.Get<ITemplateManager>();
            ShipmentStatusHelper = DependencyService.Get<ShipmentStatusHelper>();
            PhotoHelper = DependencyService.Get<GetPhotoAsByteArray>();

            SharingHelper = DependencyService.Get<IDataSharing>();
            NotificationLauncher = DependencyService.Get<INotificationLauncher>();
            Localizator = DependencyService.Get<ICultureInfoManager>();
            EventLogger = DependencyService.Get<IEventLogger>();
            GeolocationService = DependencyService.Get<GeolocationListenerService>();
            WebApiConnectivity = DependencyService.Get<IWebApiConnectivity>();

            WebApiBLL = DependencyService.Get<WebApiBLL>();
            ShipmentBLL = DependencyService.Get<ShipmentBLL>();
            ShipmentHistoryBLL = DependencyService.Get<ShipmentHistoryBLL>();
            StationBLL = DependencyService.Get<StationBLL>();
            StatusBLL = DependencyService.Get<ShipmentStatusBLL>();
            TruckAndTrailerBLL = DependencyService.Get<ShipmentTruckAndTrailerBLL>();
            ChatBLL = DependencyService.Get<ChatBLL>();
            ChatMessageBLL = DependencyService.Get<ChatMessagesBLL>();
            EventsBLL = DependencyService.Get<EventsBLL>();
            PendingShipmentBLL = DependencyService.Get<PendingShipmentBLL>();
            ShipmentDocumentStateBLL = DependencyService.Get<ShipmentDocumentStateBLL>();
            DiagnosticWebApiBLL = DependencyService.Get<DiagnosticWebApiBll>();

            // Only these five managers receive an Initialize call, in this order. TemplateManager,
            // the helpers and the business-layer objects are used exactly as DependencyService
            // returns them.
            LocalizationManager.Initialize(this);
            NavigationManager.Initialize(this);
            DialogManager.Initialize(this);
            SystemManager.Initialize(this);
            NotificationManager.Initialize(this);

            // Every page's toolbar follows the server connection, which shows or hides the
            // offline footer.
            if (WebApiConnectivity != null)
            {
                // The list is copied with ToList before IsOnline is set, and the change is posted
                // to the main thread, so bindings update on the UI thread whichever thread raises
                // the event. Null view models and those without a toolbar are skipped. Each call
                // of Initialize subscribes one more handler.
                WebApiConnectivity.WebServiceConnectivityChanged += (sender, isOnline) => Device.BeginInvokeOnMainThread(() =>
                    NavigationManager.GetAllViewModels().Where(p => p?.ToolbarViewModel != null).ToList().ForEach(p => p.ToolbarViewModel.IsOnline = isOnline));
            }

            // Set last, so a true value means every assignment and every manager initialization
            // above completed.
            IsInitialized = true;
        }
    }
}
