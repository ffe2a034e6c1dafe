/*
 * Backs the side menu popup: it builds the list of menu entries once at construction and keeps
 * their texts and counters current. It also tracks the signed-in user name and the legal notice
 * entry. A language change re-runs each entry's translation and counter refresh, and a web API
 * change updates the user name and rebuilds the legal notice entry. On each OnNavigatedFrom, every
 * entry's NavigationFlow.CurrentAction is set to the page the menu came from, which the entries
 * use when tapped.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.WebApi;
using EvlaTec.DataClasses;
using EvlaTec.Factories;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Factories;
using EvlaTec.Interfaces.ViewModels;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModel.ViewModels;

namespace EvlaTec.ViewModels.Popups
{
    public class MenuPageViewModel : PopupViewModelBase, IFactoryHost<List<MenuEntryViewModel>, NavigationAction>,
        INotificationHandler
    {
        /// <summary>
        /// Creates single entries and is used later to add the legal notice entry, while Factory
        /// builds the whole initial list.
        /// </summary>
        private MenuEntryFactory _menuEntryFactory;
        private ObservableCollection<MenuEntryViewModel> _menuEntries;
        private string _userName = string.Empty;

        public MenuPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        public ObservableCollection<MenuEntryViewModel> MenuEntries
        {
            get => _menuEntries;
            set
            {
                _menuEntries = value;
                OnPropertyChanged(nameof(MenuEntries));
            }
        }

        public ICommand LogoutCommand { get; private set; }

        public string AppVersion { get; private set; }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        public IFactory<List<MenuEntryViewModel>, NavigationAction> Factory { get; set; }

        public void UpdateNotifications()
        {
            MenuEntries.ForEach(p => p.RefresNotifications());
        }

        private void Initialize()
        {
            _menuEntryFactory = new MenuEntryFactory(ServiceAccessor);
            MenuEntries = new ObservableCollection<MenuEntryViewModel>();
            Factory = new MenuEntryCollectionFactory(ServiceAccessor);
            LogoutCommand = new Command(Logout);
            AppVersion = DependencyService.Get<Core.Interfaces.PlatformSpecific.ISystemInfo>().GetApplicationVersion();

            var menuEntries = Factory.Create(NavigationAction.MenuPage);

            // Both handlers are registered before the entries are added. The web API handler stays
            // subscribed until Dispose.
            ServiceAccessor.LocalizationManager.DynamicResourceLoader.LanguageChangedCommand.AddAction(
                typeof(MenuPageViewModel), RefreshTranslations);
            ServiceAccessor.WebApiBLL.CurrentWebApiChanged += WebApiChanged;

            foreach (var item in menuEntries)
            {
                MenuEntries.Add(item);
            }
        }

        private string GetUserName()
        {
            var userName = "AppSped user";

            // Falls back to a fixed default name when there is no current web API or it has no
            // user name.
            if (ServiceAccessor.WebApiBLL.CurrentWebApi != null && ServiceAccessor.WebApiBLL.CurrentWebApi.UserName
                .IsNullOrEmpty() == false)
            {
                userName = ServiceAccessor.WebApiBLL.CurrentWebApi.UserName;
            }

            return userName;
        }

        private async void Logout()
        {
            await ServiceAccessor.NavigationManager.ClosePopup(PopupNavigationAction.CloseMenu, true);
            await ServiceAccessor.ApplicationRuntimeManager.Logout();
        }

        private void SetPreviousAction(NavigationAction action)
        {
            // Each entry's NavigationFlow must be non-null, because it is changed in place rather
            // than replaced.
            foreach (var item in MenuEntries)
            {
                item.NavigationFlow.CurrentAction = action;
            }
        }

        private void RefreshTranslations()
        {
            foreach (var item in MenuEntries)
            {
                item.RefreshTranslations();
            }

            // Counters are rebuilt after the names because their wording also comes from the
            // localization manager.
            UpdateNotifications();
        }

        private void WebApiChanged(object sender, WebApiChangedEventArgs e)
        {
            // UserName starts empty and is only filled here, on a web API change.
            UserName = GetUserName();
            UpdateLegalNoticeEntry(e);
        }

        private void UpdateLegalNoticeEntry(WebApiChangedEventArgs args)
        {
            // Failed or missing web API results leave the existing legal notice entry untouched,
            // so a lost connection does not remove it.
            if (args.Entity == null || args.Reason == WebApiChangedReason.Exception ||
                args.Reason == WebApiChangedReason.NoInternetConnection)
            {
                return;
            }

            // Only the first matching entry is removed. The entry is then re-added at the end of
            // the list, so after any accepted change it sits last.
            var menuEntry = MenuEntries.FirstOrDefault(p => p.NextAction == NavigationAction.LegalNoticeFromMenu);

            if (menuEntry != null)
            {
                MenuEntries.Remove(menuEntry);
            }

            // The ?. lets a missing settings entity reach the check as null instead of throwing.
            if (!(args.Entity.AppSpedWebApiSettingsEntity?.LegalNoticeURL).IsNullOrEmpty())
            {
                MenuEntries.Add(_menuEntryFactory.Create(new NavigationFlow(NavigationAction.MenuPage,
                    NavigationAction.LegalNoticeFromMenu)));
            }
        }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument)
        {
            // Tells each entry which page the menu was opened over, so a tap can navigate from
            // that page or be skipped when it targets it.
            SetPreviousAction(previousAction);
            base.OnNavigatedFrom(previousAction, argument);
        }


        public override void Dispose()
        {
            ServiceAccessor.WebApiBLL.CurrentWebApiChanged -= WebApiChanged;
        }
    }
}
