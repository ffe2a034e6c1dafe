/*
 * Builds the side-menu rows for the page given by action. The targets are a fixed list, then the
 * legal notice target when the current web API's settings hold a non-empty LegalNoticeURL, and
 * Logout last. MenuEntryFactory turns each target into a row, using a NavigationFlow from action
 * to that target.
 */
using System.Collections.Generic;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.DataClasses;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Factories;
using EvlaTec.ViewModel.ViewModels;

namespace EvlaTec.Factories
{
    /// <summary>
    /// Builds the rows of the side menu; the legal notice row is there only when the current web
    /// API has a legal notice URL.
    /// </summary>
    public class MenuEntryCollectionFactory : IFactory<List<MenuEntryViewModel>, NavigationAction>
    {
        private MenuEntryFactory _menuEntryFactory;
        private ServiceAccessor _serviceAccessor;

        public MenuEntryCollectionFactory(ServiceAccessor serviceAccessor)
        {
            _serviceAccessor = serviceAccessor;
            _menuEntryFactory = new MenuEntryFactory(serviceAccessor);
        }

        public List<MenuEntryViewModel> Create(NavigationAction action)
        {
            var actions = new List<NavigationAction>
            {
                NavigationAction.Main,
                NavigationAction.Overview,
                NavigationAction.Chat,
                NavigationAction.Pending,
                NavigationAction.History,
                NavigationAction.EventsGroups,
                NavigationAction.Settings
            };

            // The null-conditional chain yields null when there is no current web API or no
            // settings entity, so those cases reach the same check as a missing URL.
            if (!(_serviceAccessor.WebApiBLL.CurrentWebApi?.AppSpedWebApiSettingsEntity?.LegalNoticeURL).IsNullOrEmpty())
            {
                actions.Add(NavigationAction.LegalNoticeFromMenu);
            }

            // Logout is added after the optional row, so it always stays last.
            actions.Add(NavigationAction.Logout);

            var menuEntries = new List<MenuEntryViewModel>();
            foreach (var nextAction in actions)
            {
                menuEntries.Add(_menuEntryFactory.Create(new NavigationFlow(action, nextAction)));
            }

            return menuEntries;
        }
    }
}
