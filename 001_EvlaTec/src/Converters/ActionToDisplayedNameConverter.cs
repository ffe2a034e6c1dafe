/*
 * Turns a NavigationAction into the text shown for it by reading one fixed resource key through
 * the given localization manager's DynamicResourceLoader indexer. It is a static helper with no
 * state, called directly rather than bound as a value converter.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Interfaces.Helpers;

namespace EvlaTec.Converters
{
    public class ActionToDisplayedNameConverter
    {
        ///<summary>
        /// Converts navigation action to its displayed name
        /// </summary>
        /// <param name="action">action to convert</param>
        /// <param name="localizationManager">localization manager</param>
        /// <returns>return localized name of the action</returns>
        public static string Convert(NavigationAction action, ILocalizationManager localizationManager)
        {
            // Actions with no case below, such as Start, Details, Status or ExternalKeys, fall
            // through the switch and get this empty string back rather than an exception.
            string nameToDisplay = string.Empty;
            // Several keys differ from the action's own name: Pending reads PendingToursText and
            // Web reads LegalNoticeActionText. Renaming a resource means changing the matching
            // case here.
            switch(action)
            {
                case NavigationAction.Main:
                    nameToDisplay = localizationManager.DynamicResourceLoader["HomeActionText"];
                    break;
                case NavigationAction.Overview:
                    nameToDisplay = localizationManager.DynamicResourceLoader["OverviewActionText"];
                    break;
                case NavigationAction.Chat:
                    nameToDisplay = localizationManager.DynamicResourceLoader["ChatActionText"];
                    break;
                case NavigationAction.Pending:
                    nameToDisplay = localizationManager.DynamicResourceLoader["PendingToursText"];
                    break;
                case NavigationAction.History:
                    nameToDisplay = localizationManager.DynamicResourceLoader["HistoryActionText"];
                    break;
                case NavigationAction.Settings:
                    nameToDisplay = localizationManager.DynamicResourceLoader["SettingsActionText"];
                    break;
                case NavigationAction.EventsGroups:
                    nameToDisplay = localizationManager.DynamicResourceLoader["EventsViewerActionText"];
                    break;
                case NavigationAction.Events:
                    nameToDisplay = localizationManager.DynamicResourceLoader["EventsViewerDetailsActionText"];
                    break;
                // EventsGroups, Events and EventsDetails each read a different EventsViewer key,
                // so the three actions get separate labels.
                case NavigationAction.EventsDetails:
                    nameToDisplay = localizationManager.DynamicResourceLoader["EventsViewerSingleActionText"];
                    break;
                case NavigationAction.Web:
                    nameToDisplay = localizationManager.DynamicResourceLoader["LegalNoticeActionText"];
                    break;
                case NavigationAction.LogOut:
                    nameToDisplay = localizationManager.DynamicResourceLoader["LogoutText"];
                    break;
            }
            return nameToDisplay;
        }
    }
}
