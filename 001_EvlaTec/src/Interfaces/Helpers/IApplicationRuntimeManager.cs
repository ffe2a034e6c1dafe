using EvlaTec.Core.Common.Enumes;
using System.Threading.Tasks;

namespace EvlaTec.Interfaces.Helpers
{
    /// <summary>
    /// ExecuteStartActions, ExecuteResumeActions and ExecuteSleepActions line up with the
    /// Xamarin.Forms Application events OnStart, OnResume and OnSleep. Only starting, stopping,
    /// logout and connectivity set-up return a Task and can be awaited. Caching, starting services,
    /// resume, sleep, assemblies and localization all run synchronously.
    /// </summary>
    public interface IApplicationRuntimeManager
    {
        /// <summary>
        /// Indica se a configuração deve ser feita (processo de Provisioning)
        /// </summary>
        bool IsConfigurationRequired { get; }

        /// <summary>
        /// Inicializa os caches
        /// </summary>
        void StartCaching();

        /// <summary>
        /// Inicializa os serviços do background (Conexão WS, New Messages)
        /// </summary>
        void StartServices();

        /// <summary>
        /// Paraliza os serviços do background (Conexão WS, New Messages)
        /// </summary>
        Task StopServices();

        /// <summary>
        /// Inicializa o aplicativo
        /// </summary>
        Task StartApplication();

        /// <summary>
        /// Inicializa o aplicativo criando a página que deve ser aberta por padrão
        /// </summary>
        Task StartApplication(NavigationAction action);

        /// <summary>
        /// Paraliza o aplicativo
        /// </summary>
        Task StopApplication();

        /// <summary>
        /// Realiza o processo de logout do aplicativo limpando todas as configurações.
        /// Ao final do processo, o processo de Provisioning é novamente iniciado
        /// </summary>
        Task Logout();

        /// <summary>
        /// Executa os eventos de inicialização do app (OnStart)
        /// </summary>
        Task ExecuteStartActions();

        /// <summary>
        /// Executa os eventos de reativação do app (OnResume)
        /// </summary>
        void ExecuteResumeActions();

        /// <summary>
        /// Executa os eventos de background do app (OnSleep)
        /// </summary>
        void ExecuteSleepActions();

        /// <summary>
        /// Inicializa o Service Connectivity para que esteja disponivel para os ViewModels
        /// </summary>
        Task InitializeConnectivityService();

        /// <summary>
        /// Inicializa os Assemblies do aplicativo já para a aplicação saber que eles existem
        /// </summary>
        void InitializeAssemblies();

        /// <summary>
        /// Seta o idioma e a cultura do aplicativo
        /// </summary>
        void InitializeLocalization();
    }
}
