/*
 * Registers the client managers and helpers with Xamarin.Forms DependencyService so that later
 * GlobalInstance lookups can resolve them, including ServiceAccessor, which
 * ApplicationRuntimeManager fetches right after this initializer runs. Callers check IsInitialized
 * to skip repeat runs.
 */
using Xamarin.Forms;

using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Core.Interfaces.Helpers;

using EvlaTec.Interfaces.Helpers;
using EvlaTec.Helpers;

namespace EvlaTec.Helpers
{
    public class ClientAssemblyInitializer : IAssemblyInitializer
    {
        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            InitializeClientAssemblies();

            // The flag is set only after every registration has returned.
            IsInitialized = true;
        }

        private void InitializeClientAssemblies()
        {
            DependencyService.Register<NotificationManager>();
            DependencyService.Register<NavigationManager>();
            DependencyService.Register<ServiceAccessor>();
            DependencyService.Register<PermissionManager>();
            DependencyService.Register<LocalizationManager>();
            DependencyService.Register<ShipmentStatusHelper>();
            DependencyService.Register<TemplateManager>();
            DependencyService.Register<DialogManager>();
            DependencyService.Register<SystemManager>();
            DependencyService.Register<GetPhotoAsByteArray>();
        }
    }
}
