using EvlaTec.Core.Common.Enumes;
using EvlaTec.DataClasses;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Factories;
using EvlaTec.ViewModel.ViewModels;
using Xamarin.Forms;

namespace EvlaTec.Factories
{
    /// <summary>
    /// Builds one menu row for a navigation flow: its icon from the theme, its localized name and
    /// its notification count.
    /// </summary>
    public class MenuEntryFactory : IFactory<MenuEntryViewModel, NavigationFlow>
    {
        private ServiceAccessor _serviceAccessor;

        public MenuEntryFactory(ServiceAccessor serviceAccessor)
        {
            _serviceAccessor = serviceAccessor;
        }

        /// <summary>
        /// The row's NextAction and NavigationFlow.NextAction are the same action: the first names
        /// the row, the second is used for taps and counts.
        /// </summary>
        public MenuEntryViewModel Create(NavigationFlow flow)
        {
            var menuEntry = new MenuEntryViewModel(flow.CurrentAction, flow.NextAction, _serviceAccessor);
            menuEntry.NavigationFlow = flow;
            menuEntry.Icon = GetIcon(flow.NextAction);
            menuEntry.RefreshTranslations();
            menuEntry.RefresNotifications();

            return menuEntry;
        }

        private ImageSource GetIcon(NavigationAction action)
        {
            string iconKey;
            switch (action)
            {
                case NavigationAction.Overview:
                    iconKey = "MenuOverviewIcon";
                    break;
                case NavigationAction.Chat:
                    iconKey = "MenuChatIcon";
                    break;
                case NavigationAction.Pending:
                    iconKey = "MenuPendingIcon";
                    break;
                case NavigationAction.History:
                    iconKey = "MenuHistoryIcon";
                    break;
                case NavigationAction.EventsGroups:
                    iconKey = "MenuEventsIcon";
                    break;
                case NavigationAction.Settings:
                    iconKey = "MenuSettingsIcon";
                    break;
                case NavigationAction.LegalNoticeFromMenu:
                    iconKey = "MenuLegalNoticeIcon";
                    break;
                default:
                    iconKey = "MainMenuIcon";
                    break;
            }

            return (ImageSource)new ImageProviderExtension().ProvideValue(iconKey);
        }
    }
}
