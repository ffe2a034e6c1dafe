/*
 * Backs the popup that manages the stored Web API configurations. On opening it loads the stored
 * entities on a worker thread into AvailableWebApis. Rows become selected when focused and mark
 * themselves edited when changed, and new rows are added as Custom with IsNew set. Delete removes
 * the selected row and, for a stored entry, deletes the entity in the background, showing a
 * translated error if that fails. On closing, the whole list, flags included, is handed back to
 * the opener.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Exceptions;
using EvlaTec.Extensions;
using EvlaTec.Helpers;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Popups
{
    public class WebAPIConfiguratorViewModel : PopupViewModelBase
    {
        /// <summary>
        /// Starts as an empty WebApiViewModel rather than null, and DeleteWebApi resets it to a new
        /// empty one.
        /// </summary>
        private WebApiViewModel _selectedWebApi;
        private ObservableCollection<WebApiViewModel> _availableWebApis;

        public WebAPIConfiguratorViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        /// <summary>
        /// Command Objects - TIED to UI EVENTS SO WE CAN KEEP ALL OUR BUSINESS LOGIC IN VIEWMODELS
        /// </summary>
        #region "Command Objects"
        public ICommand ViewCellEntryFocusedCommand { get; private set; }
        public ICommand ViewCellEntryEditedCommand { get; private set; }
        public ICommand DeleteWebApiCommand { get; private set; }
        public ICommand AddWebApiCommand { get; private set; }

        public WebApiViewModel SelectedWebApi
        {
            get { return _selectedWebApi; }
            set
            {
                if (_selectedWebApi != value)
                {
                    _selectedWebApi = value;
                    OnPropertyChanged(nameof(SelectedWebApi));
                    // IsWebApiDeletable depends on the selection, so its change is raised here as
                    // well.
                    OnPropertyChanged(nameof(IsWebApiDeletable));
                }
            }
        }

        public ObservableCollection<WebApiViewModel> AvailableWebApis
        {
            get { return _availableWebApis; }
            set
            {
                if (_availableWebApis != value)
                {
                    _availableWebApis = value;
                    OnPropertyChanged(nameof(AvailableWebApis));
                }
            }
        }

        /// <summary>
        /// Default entries and the Web API currently in use cannot be deleted; with no selection
        /// the result is true. Example: a selected entry with EvlaTecId 3 while CurrentWebApi has
        /// EvlaTecId 3 gives false.
        /// </summary>
        public bool IsWebApiDeletable
        {
            get
            {
                bool result = true;

                if (_selectedWebApi != null)
                {
                    if (_selectedWebApi.ConfigurationType == WebApiConfigurationType.Default || _selectedWebApi.EvlaTecId == ServiceAccessor.WebApiBLL.CurrentWebApi.EvlaTecId)
                    {
                        result = false;
                    }
                }

                return result;
            }
        }

        private async void DeleteWebApi()
        {
            // The entity is taken before the row is removed and the selection reset, since both
            // steps drop the reference to the row.
            var webApiToDelete = _selectedWebApi.ConvertToEntity();
            AvailableWebApis.Remove(_selectedWebApi);
            // The new empty selection makes IsWebApiDeletable be re-evaluated.
            SelectedWebApi = new WebApiViewModel();

            // An EvlaTecId of zero marks an entry that was never stored, so removing it from the
            // list is enough.
            if (webApiToDelete.EvlaTecId != 0)
            {
                await Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        // The delete runs off the UI thread, and a failure is reported as a
                        // WebApiDeleteException.
                        ServiceAccessor.WebApiBLL.DeleteWebApi(webApiToDelete);
                    }
                    catch (WebApiDeleteException wex)
                    {
                        // The exception's Result value, as a name, is the key used to look up the
                        // localized error text.
                        var errorText = TranslateExtension.GetString(wex.Result.ToString());
                        await ServiceAccessor.DialogManager.DisplayAlert(NavigationAction.Popup, errorText);
                    }
                });
            }

        }

        private void ViewCellEntryFocused(WebApiViewModel webApi)
        {
            SelectedWebApi = webApi;
        }

        private void ViewCellEntryEdited(WebApiViewModel webApi)
        {
            // Only the flag is set here; nothing is saved.
            webApi.IsEdited = true;
        }

        private void AddWebApi()
        {
            // New rows are Custom, so they stay deletable, and they carry IsNew so the receiver
            // can tell them apart from stored ones.
            AvailableWebApis.Add(new WebApiViewModel()
            {
                ConfigurationType = WebApiConfigurationType.Custom,
                IsNew = true
            });
        }
        #endregion

        #region Lifecycle
        private void Initialize()
        {
            DeleteWebApiCommand = new Command(DeleteWebApi);
            AddWebApiCommand = new Command(AddWebApi);
            // The command parameter is the row that raised the event.
            ViewCellEntryEditedCommand = new Command<WebApiViewModel>((WebApi) => ViewCellEntryEdited(WebApi));
            ViewCellEntryFocusedCommand = new Command<WebApiViewModel>((WebApi) => ViewCellEntryFocused(WebApi));
            _selectedWebApi = new WebApiViewModel();
        }

        protected override async void PopupOpened()
        {
            // The base handling runs first, and the list is then reloaded from storage on every
            // opening.
            base.PopupOpened();

            await Task.Factory.StartNew(() =>
            {
                // The collection is replaced from a worker thread, and its setter raises the
                // change.
                AvailableWebApis = new ObservableCollection<WebApiViewModel>(ServiceAccessor.WebApiBLL.GetWebApiEntities().ToList().ConvertToViewModels());
            });

        }

        protected override async void PopupClosed()
        {
            // The base handling runs before the list is handed back.
            base.PopupClosed();

            // The possibly edited list goes back to the opener each time the popup closes, whether
            // or not anything changed; once (going back closes the popup, which calls this again).
            if (ServiceAccessor.NavigationManager.CurrentPopupAction == PopupNavigationAction.WebApiConfigurator)
                await ServiceAccessor.NavigationManager.GoBackFromPopup(ServiceAccessor.NavigationManager.CurrentAction, PopupNavigationAction.WebApiConfigurator, AvailableWebApis);
        }
        #endregion
    }
}
