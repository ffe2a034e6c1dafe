using System.Collections.Generic;
using System.Threading.Tasks;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Views;
using EvlaTec.Views.Base;
using EvlaTec.ViewModels.Base;
using EvlaTec.Interfaces.Factories;

namespace EvlaTec.Interfaces.Helpers
{
    /// <summary>
    /// Keeps pages keyed by NavigationAction and popups keyed by PopupNavigationAction, with
    /// separate registration and lookup methods for each.
    /// </summary>
    public interface INavigationManager : IServiceAccessorInjectionTarget
    {
        NavigationAction CurrentAction { get; }

        PopupNavigationAction CurrentPopupAction { get; }

        /// <summary>
        /// Has the same shape as IFactoryHost&lt;PageViewBase, NavigationAction&gt;.Factory,
        /// although this interface does not extend IFactoryHost. It is settable, so the factory can
        /// be assigned after the manager is created.
        /// </summary>
        IFactory<PageViewBase, NavigationAction> Factory { get; set; }

        NavigationAction MainAction { get; }

        void AddAction(NavigationAction action, PageViewBase page);

        void AddPopupAction(PopupNavigationAction action, PopupPageViewBase page);

        /// <summary>
        /// Remove todas ações, exceto a Home. Utilizar para relogar e resetar as informações mantidas na memória
        /// </summary>
        void ResetActions();

        /// <summary>
        /// Remove todas as ações adicionados na Stack de alguma página específica. Utilizar para quando os valores podem ter se alterados sendo necessária a remontagem da página
        /// </summary>
        void ClearActions(NavigationAction action);

        void ClearNavigationStackBetweenCurrentAndRoot(NavigationAction action);

        /// <summary>
        /// isAnimated has no default value, so every caller must choose whether the close is
        /// animated.
        /// </summary>
        Task ClosePopup(PopupNavigationAction currentPopup, bool isAnimated);

        /// <summary>
        /// isDeletedFromStackOnly is false unless a caller passes true.
        /// </summary>
        void DeleteAction(NavigationAction action, bool isDeletedFromStackOnly = false);

        List<PopupViewModelBase> GetAllPopupViewModels();
        List<ViewModelBase> GetAllViewModels();

        MainPageContainerView GetMainPageContainer(bool isConfigurationRequired);

        PageViewBase GetStartPage(bool isConfigurationRequired);

        PageViewBase GetPage(NavigationAction action);

        ViewModelBase GetPageViewModel(NavigationAction action);

        PopupViewModelBase GetPopupViewModel(PopupNavigationAction popupAction);

        Task GoBack(NavigationAction currentAction);

        Task GoBackFromPopup(NavigationAction previousAction, PopupNavigationAction currentPopup, object nextActionArgument);

        /// <summary>
        /// nextActionArgument is typed as object, so the receiving side must cast it to the type it
        /// expects.
        /// </summary>
        Task GoToAction(NavigationAction currentAction, NavigationAction nextAction, object nextActionArgument = null);

        Task GoToFirstAction(NavigationAction currentAction);

        /// <summary>
        /// currentNavigationAction can be left out, and it is then NavigationAction.None.
        /// </summary>
        Task GoToPopupAction(PopupNavigationAction currentPopupAction, object nextActionArgument, NavigationAction currentNavigationAction = NavigationAction.None);

        /// <summary>
        /// The type is written as System.Action because this file does not import System.
        /// </summary>
        Task GoToPopupAction(PopupNavigationAction currentPopupAction, object nextActionArgument, System.Action Callback, NavigationAction currentNavigationAction = NavigationAction.None);

        void InitializeNavigation(NavigationAction actionToOpen);

        void InitializePages();
        
        void InitializePageViewModel(NavigationAction action, bool IsOnline);

        void SetActionToForeground(NavigationAction action);

        void SetCurrentActionToBackground();
        void SetCurrentActionToForeground();
        /// <summary>
        /// Informa se os itens da mainPage estão ocupados (Usados para abrir Popups que executem processos em background)
        /// </summary>
        /// <param name="isBusy"></param>
        void SetMainActionsBusyStatus(bool isBusy);

        void SetNavigationToDefault();

        /// <summary>
        /// Permite acesso a toolbar da navegação principal (onde o botão de user fica localizado).
        /// Este método deve ser usado para habilitar a toolbar em páginas que não possuem conteúdo,
        /// como o carrossel de notícias por exemplo, pois a toolbar é desabilitado por padrão. Para que
        /// este método funcione, o mesmo tem que vir dentro do método PopupBase.OnAppearing() para que o
        /// a página que a desabilitou já tenha sido fechada e a página principal esteja funcional.
        /// ATENÇÃO: A toolbar deve ser desabilitada assim que ela não for mais útil, qualquer dúvida olhar exemplo de implementação
        /// em NoticesAnnouncePopupView.xaml.cs
        /// </summary>
        void EnableToolbarNavigation();

        /// <summary>
        /// Permite desativar a toolbar da navegação principal (onde o botão de user fica localizado).
        /// Este método deve ser usado para desabilitar a toolbar em páginas que não possuem conteúdo,
        /// como o carrossel de notícias por exemplo. Este método pode ser usado somente com a
        /// navegação popup.
        /// </summary>
        void DisableToolbarNavigation();
    }
}
