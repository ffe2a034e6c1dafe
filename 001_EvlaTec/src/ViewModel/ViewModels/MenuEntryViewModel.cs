/*
 * Represents one entry of the menu popup: it shows a localized name for its target action and an
 * optional unread-count suffix, and it navigates when tapped. The menu page holds these entries
 * and calls RefreshTranslations and RefresNotifications when the language changes. Before the menu
 * opens, the menu page also rewrites NavigationFlow.CurrentAction. RefresNotifications and the tap
 * handler both read NavigationFlow, so it must be assigned before either runs.
 */
using System.Linq;
using System.Windows.Input;
using EvlaTec.Converters;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.DataClasses;
using EvlaTec.Helpers;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;

namespace EvlaTec.ViewModel.ViewModels
{
    public class MenuEntryViewModel : ViewModelBase
    {
        private ImageSource _icon;
        private string _notificationInformations = string.Empty;
        private string _entryName = string.Empty;

        public MenuEntryViewModel(NavigationAction currentAction, NavigationAction nextAction,
            ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            CurrentAction = currentAction;
            NextAction = nextAction;
            Initialize();
        }

        public ICommand OnEntryTappedCommand { get; private set; }

        public ImageSource Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        /// <summary>
        /// Holds the from/to pair used for notification lookup and navigation. Unlike CurrentAction
        /// and NextAction, which the constructor sets, this class never assigns it.
        /// </summary>
        public NavigationFlow NavigationFlow { get; set; }

        public string NotificationInformations
        {
            get => _notificationInformations;
            set
            {
                _notificationInformations = value;
                OnPropertyChanged(nameof(NotificationInformations));
            }
        }

        public string EntryName
        {
            get => _entryName;
            set
            {
                _entryName = value;
                OnPropertyChanged(nameof(EntryName));
            }
        }

        public void RefreshTranslations()
        {
            // The name is derived from NextAction, not from NavigationFlow, so it follows the
            // constructor argument.
            EntryName = ActionToDisplayedNameConverter.Convert(NextAction, ServiceAccessor.LocalizationManager);
        }

        public void RefresNotifications()
        {
            // Both counts are read on every call, although the matching case uses only one of
            // them.
            var messageCount = ServiceAccessor.NotificationManager.GetMessageNotifications().Count();
            var routeCount = ServiceAccessor.NotificationManager.GetRouteNotifications().Count();

            // Only the chat and route entries carry a counter, and any other action leaves
            // NotificationInformations unchanged. Example: 3 chat messages give "(3 ", then the
            // converter's word for that count, then ")". A count of 0 gives an empty string.
            switch (NavigationFlow.NextAction)
            {
                case NavigationAction.ChatMessagesInMenu:
                    NotificationInformations = messageCount > 0
                        ? $"({messageCount} {NotificationCountConverter.Convert(messageCount, NavigationFlow.NextAction, ServiceAccessor.LocalizationManager)})"
                        : string.Empty;
                    break;
                case NavigationAction.RouteMessagesInMenu:
                    NotificationInformations = routeCount > 0
                        ? $"({routeCount} {NotificationCountConverter.Convert(routeCount, NavigationFlow.NextAction, ServiceAccessor.LocalizationManager)})"
                        : string.Empty;
                    break;
            }
        }

        private async void OnEntryTapped()
        {
            // The menu popup is closed and awaited first, so every branch dismisses it, including
            // the one that does nothing else.
            await ServiceAccessor.NavigationManager.ClosePopup(PopupNavigationAction.CloseMenu, true);

            if (NavigationFlow.NextAction == NavigationAction.Logout)
            {
                await ServiceAccessor.ApplicationRuntimeManager.Logout();
            }
            else if (NavigationFlow.NextAction == NavigationAction.LegalNoticeFromMenu)
            {
                // The legal notice page receives its URL from the current web API settings.
                var parameter = new WebViewModelParameter(
                    ServiceAccessor.WebApiBLL.CurrentWebApi.AppSpedWebApiSettingsEntity.LegalNoticeURL, false);

                await ServiceAccessor.NavigationManager.GoToAction(NavigationFlow.CurrentAction,
                    NavigationFlow.NextAction, parameter);
            }
            else if (NavigationFlow.CurrentAction != NavigationFlow.NextAction)
            {
                // Reached only for the remaining actions. When the entry targets the page the menu
                // was opened over, the tap just closes the menu.
                await ServiceAccessor.NavigationManager.GoToAction(NavigationFlow.CurrentAction,
                    NavigationFlow.NextAction);
            }
        }

        private void Initialize()
        {
            OnEntryTappedCommand = new Command(OnEntryTapped);
        }
    }
}
