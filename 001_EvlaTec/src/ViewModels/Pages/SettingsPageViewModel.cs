/*
 * Backs a settings page where the user edits the user ID, the synchronization polling interval and
 * the active web API, and sees read-only location-tracking values copied from an API's settings.
 * Navigation drives loading: OnNavigatedFrom either reloads everything from WebApiBLL and the
 * shared settings, or, when returning from the API list, stores new or edited entries in the
 * background and rebuilds AvailableWebApis on the main thread. Saving writes the user ID, switches
 * the active API only when the selection differs from it, and updates the synchronization
 * interval. The connection test and the location send turn off three enabled flags while they run.
 * The CurrentWebApiChanged handler attached during construction is detached in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.WebApi;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Extensions;
using EvlaTec.Localizations;
using EvlaTec.Extensions;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Helpers;

namespace EvlaTec.ViewModels.Pages
{
    public class SettingsPageViewModel : ViewModelBase
    {
        private ObservableCollection<WebApiViewModel> _availableWebApis;
        /// <summary>
        /// Backs CurrentWebApi; TestConnection and SendGeolocation read this field directly to get
        /// the selected entry.
        /// </summary>
        private WebApiViewModel _webApiEntity;
        /// <summary>
        /// The three enabled flags start true, so the connection test, location send and API
        /// selector are usable before any operation runs.
        /// </summary>
        private bool _isSendGeolocationEnabled = true;
        private int _pollingInterval;
        private string _user = string.Empty;
        private string _ulr = string.Empty;
        private bool _isConnectionTestEnabled = true;
        private bool _isApiSelectorEnabled = true;

        public SettingsPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        public ICommand APITracingCommand { get; private set; }

        public ICommand SaveDataCommand { get; private set; }

        public ICommand TestConnectionCommand { get; private set; }

        public ICommand SendGeolocationCommand { get; private set; }

        public ICommand OpenApiConfigurationCommand { get; private set; }

        /// <summary>
        /// Initialize does not assign this command, yet LoadSettings executes it, so it must be set
        /// from outside before settings are loaded.
        /// </summary>
        public ICommand RefreshLanguageSelectorStateCommand { get; set; }

        public ICommand LogoutCommand { get; set; }

        public ILocalizationManager LocalizationManager => ServiceAccessor.LocalizationManager;

        public WebApiViewModel CurrentWebApi
        {
            get => _webApiEntity;
            set
            {
                _webApiEntity = value;
                OnPropertyChanged(nameof(CurrentWebApi));
            }
        }

        public ObservableCollection<WebApiViewModel> AvailableWebApis
        {
            get => _availableWebApis;
            set
            {
                _availableWebApis = value;
                OnPropertyChanged(nameof(AvailableWebApis));
            }
        }

        public string User
        {
            get => _user;
            set
            {
                _user = value;
                OnPropertyChanged(nameof(User));
            }
        }

        public int PollingInterval
        {
            get => _pollingInterval;
            set
            {
                _pollingInterval = value;
                OnPropertyChanged(nameof(PollingInterval));
            }
        }


        #region Serice configuration

        /// <summary>
        /// Compared on each read; it never changes, so it is only re-announced through
        /// NotifyOnReadOnlyPropertiesChanged.
        /// </summary>
        public bool IsPlatformiOS => Device.RuntimePlatform == Device.iOS;

        public double MinimumDistance { get; private set; }

        public int MinimumTime { get; private set; }

        public bool AllowBackgroundUpdates { get; private set; }

        public bool PauseLocationUpdatesAutomatically { get; private set; }

        public bool ListenForSignificantChanges { get; private set; }

        public bool DeferLocationUpdates { get; private set; }

        public double DeferralDistanceMeters { get; private set; }

        public int DeferralTime { get; private set; }

        #endregion Serice configuration

        public bool IsConnectionTestEnabled
        {
            get => _isConnectionTestEnabled;
            set
            {
                // The flag setters raise PropertyChanged only when the value actually changes, so
                // setting the same state twice does not notify the view again.
                if (_isConnectionTestEnabled != value)
                {
                    _isConnectionTestEnabled = value;
                    OnPropertyChanged(nameof(IsConnectionTestEnabled));
                }
            }
        }
        public bool IsSendGeolocationEnabled
        {
            get => _isSendGeolocationEnabled;
            set
            {
                if (_isSendGeolocationEnabled != value)
                {
                    _isSendGeolocationEnabled = value;
                    OnPropertyChanged(nameof(IsSendGeolocationEnabled));
                }
            }
        }

        public bool IsAPISelectorEnabled
        {
            get => _isApiSelectorEnabled;
            set
            {
                if (_isApiSelectorEnabled != value)
                {
                    _isApiSelectorEnabled = value;
                    OnPropertyChanged(nameof(IsAPISelectorEnabled));
                }
            }
        }

        /// <summary>
        /// The location properties have private auto-setters that raise no notification, so after
        /// they are assigned together this method announces all of them, plus IsPlatformiOS, at
        /// once.
        /// </summary>
        public void NotifyOnReadOnlyPropertiesChanged()
        {
            OnPropertyChanged(nameof(IsPlatformiOS));
            OnPropertyChanged(nameof(MinimumDistance));
            OnPropertyChanged(nameof(MinimumTime));
            OnPropertyChanged(nameof(AllowBackgroundUpdates));
            OnPropertyChanged(nameof(PauseLocationUpdatesAutomatically));
            OnPropertyChanged(nameof(ListenForSignificantChanges));
            OnPropertyChanged(nameof(DeferLocationUpdates));
            OnPropertyChanged(nameof(DeferralDistanceMeters));
            OnPropertyChanged(nameof(DeferralTime));
        }

        public void Save()
        {
            SaveSettings();
        }

        /// <summary>
        /// When either the entity or its nested settings entity is null, nothing is assigned and
        /// the previous location values stay on screen.
        /// </summary>
        public void LoadSelectedApiSettings(WebApiEntity webSpedSettings)
        {
            if (webSpedSettings != null && webSpedSettings.AppSpedWebApiSettingsEntity != null)
            {
                MinimumTime = webSpedSettings.AppSpedWebApiSettingsEntity.MinimumTime;
                MinimumDistance = webSpedSettings.AppSpedWebApiSettingsEntity.MinimumDistance;
                AllowBackgroundUpdates = webSpedSettings.AppSpedWebApiSettingsEntity.AllowBackgroundUpdates;
                PauseLocationUpdatesAutomatically = webSpedSettings.AppSpedWebApiSettingsEntity.PauseLocationUpdatesAutomatically;
                ListenForSignificantChanges = webSpedSettings.AppSpedWebApiSettingsEntity.ListenForSignificantChanges;
                DeferLocationUpdates = webSpedSettings.AppSpedWebApiSettingsEntity.DeferLocationUpdates;
                DeferralDistanceMeters = webSpedSettings.AppSpedWebApiSettingsEntity.DeferralDistanceMeters;
                DeferralTime = webSpedSettings.AppSpedWebApiSettingsEntity.DeferralTime;
                NotifyOnReadOnlyPropertiesChanged();
            }
        }

        #region Privates

        private void SaveSettings()
        {
            // An empty User field keeps the current user ID instead of clearing it;
            // ChangeCurrentUserId is called either way.
            ServiceAccessor.WebApiBLL.ChangeCurrentUserId(!User.IsNullOrEmpty() ? User : ServiceAccessor.WebApiBLL.UserID);

            // The active API is switched only when a different entry is selected; the Edit reason
            // raises CurrentWebApiChanged, which this class handles by clearing its navigation
            // actions.
            if (IsWebApiValidForChange(CurrentWebApi))
            {
                ServiceAccessor.WebApiBLL.ChangeCurrentWebApi(CurrentWebApi.EvlaTecId, WebApiChangedReason.Edit);
            }

            // Zero or a negative interval leaves the stored interval unchanged; for example, 15
            // becomes a 15-minute TimeSpan.
            Core.Common.Settings.SynchronizationInterval = PollingInterval > 0 ? TimeSpan.FromMinutes(PollingInterval) : Core.Common.Settings.SynchronizationInterval;
        }

        private void LoadSettings()
        {
            // Loads against the active API, so the selection and the location values both start
            // from it.
            LoadSettings(ServiceAccessor.WebApiBLL.CurrentWebApi.ConvertToViewModel());
        }

        private void LoadSettings(WebApiViewModel webApi)
        {
            User = ServiceAccessor.WebApiBLL.UserID;
            // TotalMinutes is truncated, so an interval of 90 seconds shows as 1.
            PollingInterval = (int)Core.Common.Settings.SynchronizationInterval.TotalMinutes;
            // The bound collection is cleared and refilled rather than replaced, so the view sees
            // collection changes on the same instance.
            AvailableWebApis.Clear();
            foreach (WebApiViewModel entity in new ObservableCollection<WebApiViewModel>(ServiceAccessor.WebApiBLL.GetWebApiEntities().ToList()
                .ConvertToViewModels()))
            {
                AvailableWebApis.Add(entity);
            }

            // CurrentWebApi is null when the active entry is not in the stored list; a later
            // TestConnection then reports the server as unreachable.
            CurrentWebApi = AvailableWebApis.FirstOrDefault(p => p.EvlaTecId == webApi.EvlaTecId);

            // Runs before the location values load, as a notification of the refreshed state to
            // the language selector.
            RefreshLanguageSelectorStateCommand.Execute(null);
            LoadSelectedApiSettings(webApi);
        }

        private async void OpenApiConfiguration()
        {
            await ServiceAccessor.NavigationManager.GoToPopupAction(PopupNavigationAction.ModalPush, null, NavigationAction.APIConfiguration);
        }

        private async void TestConnection()
        {
            // The URL is taken from the selected entry, which may differ from the active service,
            // while the user ID still comes from the active configuration. With no entry selected
            // the URL is null, which the check reports as unreachable.
            Uri uri = _webApiEntity?.URL;

            // All three controls are disabled for the whole check, so no second test, send or API
            // change can start while it is awaited.
            IsConnectionTestEnabled = false;
            IsAPISelectorEnabled = false;
            IsSendGeolocationEnabled = false;


            // The check is awaited with the selected URL and the active user ID.
            OperationResult<bool> result = await ServiceAccessor.DiagnosticWebApiBLL.CheckWebApiIsReachable(uri, ServiceAccessor.WebApiBLL.UserID);

            if (result.Success)
            {
                await ServiceAccessor.DialogManager.DisplayAlert(NavigationAction.AlertWithOkOnly, AppSpedResources.ConnectionTestSuccessfulAlert);
            }
            else
            {
                // The failure alert places the text of ResultRaport into the localized
                // unsuccessful template.
                await ServiceAccessor.DialogManager.DisplayAlert(NavigationAction.AlertWithOkOnly, 
                    string.Format(AppSpedResources.ConnectionTestUnsuccessfulAlert,
                        result.ResultRaport.ToString().GetString()));
            }

            // Re-enabled only after the alert is dismissed, since the alert call is awaited.
            IsConnectionTestEnabled = true;
            IsAPISelectorEnabled = true;
            IsSendGeolocationEnabled = true;
        }

        private async void SendGeolocation()
        {
            try
            {
                // Disabled inside the try so that the finally block re-enables the controls even
                // if the location lookup or the send throws.
                IsSendGeolocationEnabled = false;
                IsAPISelectorEnabled = false;
                IsConnectionTestEnabled = false;

                // A null result here means no position was obtained; the check below then skips
                // the send.
                LocationCoordinatesEntity r1 = await ServiceAccessor.GeolocationService.GetCurrentLocationAsync();
                // The default result is used when no position is available or no entry is
                // selected, so the failure alert is shown without contacting the service.
                OperationResult<bool> result = new OperationResult<bool>(OperationResultSource.Remote);
                if (r1 != null && _webApiEntity != null)
                {
                    result = await ServiceAccessor.DiagnosticWebApiBLL.SendLocationCoordinates(_webApiEntity, r1);
                }

                await ServiceAccessor.DialogManager.DisplayAlert(NavigationAction.AlertWithOkOnly,
                     result.Success ? AppSpedResources.CurrentLocationSended : AppSpedResources.CorrentLocationSendingFailure);
            }
            finally
            {
                IsSendGeolocationEnabled = true;
                IsAPISelectorEnabled = true;
                IsConnectionTestEnabled = true;
            }
        }

        private async void Logout()
        {
            // The prompt text is looked up by key in the localization manager's dynamic resources.
            string logoutMessage = ServiceAccessor.LocalizationManager.DynamicResourceLoader["LogoutMessageText"];

            // Logout runs only when the user confirms the prompt; cancelling leaves the session
            // unchanged.
            if (await ServiceAccessor.DialogManager.DisplayPromptAsync(CurrentAction, logoutMessage))
            {
                await ServiceAccessor.ApplicationRuntimeManager.Logout();
            }
        }

        private void ChangeAPITracingStatus() 
        {
            // Toggles the stored tracing flag and shows a toast with the new state, so each
            // execution flips it.
            Settings.IsAPITracingEnabled = !Settings.IsAPITracingEnabled;

            if (Settings.IsAPITracingEnabled)
            {
                ServiceAccessor.NotificationLauncher.DisplayToast("Developer options", "APITracing enabled.");
            }
            else
            {
                ServiceAccessor.NotificationLauncher.DisplayToast("Developer options", "APITracing disabled.");
            }
        }

        #endregion Privates

        /// <summary>
        /// Creates the API collection before anything can load into it, since LoadSettings and
        /// UpdatedModifiedWebApis only clear and refill it.
        /// </summary>
        private void Initialize()
        {
            AvailableWebApis = new ObservableCollection<WebApiViewModel>();

            SaveDataCommand = new Command(Save);
            TestConnectionCommand = new Command(TestConnection);
            OpenApiConfigurationCommand = new Command(OpenApiConfiguration);
            SendGeolocationCommand = new Command(SendGeolocation);
            LogoutCommand = new Command(Logout);
            APITracingCommand = new Command(ChangeAPITracingStatus);

            // Detached in Dispose; without that, the WebApiBLL event would keep this view model
            // reachable and keep calling its handler.
            ServiceAccessor.WebApiBLL.CurrentWebApiChanged += CurrentWebApiChanged;
        }

        /// <summary>
        /// Runs on a worker task so storing and re-reading the API list stays off the UI thread;
        /// only the collection update is sent back to the main thread.
        /// </summary>
        private async void UpdatedModifiedWebApis(List<WebApiViewModel> webApis)
        {
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    // Only entries flagged new or edited are written; unchanged ones are skipped,
                    // and an empty set writes nothing.
                    List<WebApiViewModel> updatedEntities = webApis.Where(p => p.IsNew || p.IsEdited).ToList();

                    if (updatedEntities.Count > 0)
                    {
                        ServiceAccessor.WebApiBLL.AddOrUpdateWebApis(updatedEntities.ConvertToEntities());
                    }

                    // The full stored list is read back after the write, so the page shows what
                    // was actually saved, not the edited copies.
                    updatedEntities = ServiceAccessor.WebApiBLL.GetWebApiEntities().ToList().ConvertToViewModels();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    // The selection is read on the main thread just before the list is cleared, so
                    // it survives the refill when the same ID is still present.
                    int? selectedApiId = CurrentWebApi?.EvlaTecId;
                    AvailableWebApis.Clear();

                        foreach (WebApiViewModel apiViewModel in updatedEntities)
                            AvailableWebApis.Add(apiViewModel);

                        var match = AvailableWebApis.FirstOrDefault(p => p.EvlaTecId == selectedApiId);
                        // If no entry was selected or it is gone, the last entry is chosen
                        // instead, which is likely the most recently added one. An empty list
                        // gives null.
                        CurrentWebApi = match != null ? match : AvailableWebApis.LastOrDefault();
                    });
                }
                catch (Exception e)
                {
                    // Errors from storing or reading are logged and not rethrown, so the page
                    // stays on its previous list.
                    ServiceAccessor.EventLogger.Error(new Exception("UpdatedModifiedWebApis; Ex: " + e.Message), nameof(UpdatedModifiedWebApis));
                }
            });
        }

        /// <summary>
        /// Returns true only for a non-null entry whose ID differs from the active API's; null or
        /// the already active entry gives false.
        /// </summary>
        private bool IsWebApiValidForChange(WebApiEntity api)
        {
            bool isValid = false;
            if (api != null)
            {
                if (api.EvlaTecId != ServiceAccessor.WebApiBLL.CurrentWebApi.EvlaTecId)
                {
                    isValid = true;
                }
            }

            return isValid;
        }

        private void CurrentWebApiChanged(object sender, WebApiChangedEventArgs e)
        {
            // Other reasons are ignored; a user ID change or an edit clears the navigation actions
            // of this page.
            if (e.Reason == WebApiChangedReason.UserIDChanged || e.Reason == WebApiChangedReason.Edit)
            {
                ServiceAccessor.NavigationManager.ClearActions(CurrentAction);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            ServiceAccessor.WebApiBLL.CurrentWebApiChanged -= CurrentWebApiChanged;
        }

        public override void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction)
        {
            if (previousAction == NavigationAction.AvailableWebApis)
            {
                // Returning from the API list passes its edited entries as the argument, which is
                // cast to an ObservableCollection and copied to a List before saving.
                ObservableCollection<WebApiViewModel> modifiedWebApis = (ObservableCollection<WebApiViewModel>)argument;
                UpdatedModifiedWebApis(modifiedWebApis.ToList());
            }
            else
            {
                // Any other previous page causes a full reload from the active configuration.
                LoadSettings();
            }
            base.OnNavigatedFrom(previousAction, argument, false);
        }

    }
}
