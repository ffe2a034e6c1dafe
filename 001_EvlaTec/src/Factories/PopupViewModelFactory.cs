/*
 * Maps a popup navigation action to a new popup view model built with the shared service accessor
 * and tags it with that action. Unlike the page factory, it sets no toolbar or next action.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Factories;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Popups;

namespace EvlaTec.Factories
{
    internal class PopupViewModelFactory : IViewModelFactory<PopupViewModelBase, PopupNavigationAction>
    {
        public PopupViewModelBase Create(PopupNavigationAction action, ServiceAccessor serviceAccessor)
        {
            PopupViewModelBase viewModel = null;
            // Each call creates a fresh instance. Seven popup actions are handled, each with one
            // concrete type.
            switch (action)
            {
                case PopupNavigationAction.MobileSetting:
                    viewModel = new WebAPIConfiguratorViewModel(serviceAccessor);
                    break;
                case PopupNavigationAction.LicensePlatesEditor:
                    viewModel = new LicensePlateEditorViewModel(serviceAccessor);
                    break;
                case PopupNavigationAction.PhotoView:
                    viewModel = new PhotoViewPageViewModel(serviceAccessor);
                    break;
                case PopupNavigationAction.Menu:
                    viewModel = new MenuPageViewModel(serviceAccessor);
                    break;
                case PopupNavigationAction.Signature:
                    viewModel = new SignatureEditorViewModel(serviceAccessor);
                    break;
                case PopupNavigationAction.MessageBox:
                    viewModel = new MessageBoxViewModel(serviceAccessor);
                    break;
                case PopupNavigationAction.WebMessageBox:
                    viewModel = new HtmlMessageBoxViewModel(serviceAccessor);
                    break;
            }
            // For an action with no case, viewModel is still null, so this assignment throws a
            // NullReferenceException instead of returning null as the page factory does.
            viewModel.CurrentPopup = action;
            return viewModel;
        }
    }
}
