/*
 * Collects a dialing prefix, a phone number and a web API URL, and registers them through
 * WebApiBLL when ConfirmCommand runs. Each input setter, and SetBusy, raises a change for the
 * computed CanExecuteConfirmCommand so bound controls re-read it. Confirm then branches on the
 * legal notice URL in the settings of the web API that is now current. A failed result or an
 * exception shows an alert and leaves the inputs as typed for another try. Initialize, run from
 * the constructor, must come first, because it fills the prefixes, picks the default and creates
 * the command.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.DataClasses;
using EvlaTec.Helpers;
using EvlaTec.Validations;
using EvlaTec.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Pages
{
    /// <summary>
    /// Login on first start: registers the phone number (prefix + number) with the typed web API
    /// URL, then shows the legal notice to agree to, or starts the application when the server
    /// sets none.
    /// </summary>
    public class StartPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Filled by Initialize; the setter swaps the whole collection and notifies.
        /// </summary>
        private ObservableCollection<string> _prefixes;
        private string _selectedPrefix;
        private string _phoneNumber = string.Empty;
        private string _webApiUrl = string.Empty;
        private bool _isPhoneNumberValid;
        /// <summary>
        /// One rule instance, reused on every read of CanExecuteConfirmCommand.
        /// </summary>
        private readonly UrlEntryValidationRule _urlValidationRule = new UrlEntryValidationRule();

        #endregion

        #region Constructor

        public StartPageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            // After this, SelectedPrefix is "+49", the first entry, and ConfirmCommand exists
            // before any binding reads it.
            Initialize();
        }

        #endregion

        #region Properties

        public ObservableCollection<string> Prefixes
        {
            get { return _prefixes; }
            set
            {
                _prefixes = value;
                OnPropertyChanged(nameof(Prefixes));
            }
        }

        public string SelectedPrefix
        {
            get { return _selectedPrefix; }
            set
            {
                _selectedPrefix = value;
                OnPropertyChanged(nameof(SelectedPrefix));
                // CanExecuteConfirmCommand has no setter, so the view only recomputes it when a
                // setter that feeds it raises its name.
                OnPropertyChanged(nameof(CanExecuteConfirmCommand));
            }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
                OnPropertyChanged(nameof(CanExecuteConfirmCommand));
            }
        }

        /// <summary>
        /// Set by the PhoneNumberEntryValidationRule of the phone entry.
        /// </summary>
        public bool IsPhoneNumberValid
        {
            get { return _isPhoneNumberValid; }
            set
            {
                _isPhoneNumberValid = value;
                OnPropertyChanged(nameof(IsPhoneNumberValid));
                // The change of CanExecuteConfirmCommand is raised even when the value is
                // unchanged, so every validation pass re-evaluates it.
                OnPropertyChanged(nameof(CanExecuteConfirmCommand));
            }
        }

        public string WebApiUrl
        {
            get { return _webApiUrl; }
            set
            {
                _webApiUrl = value;
                OnPropertyChanged(nameof(WebApiUrl));
                OnPropertyChanged(nameof(CanExecuteConfirmCommand));
            }
        }

        /// <summary>
        /// Login needs a prefix, a valid non-empty phone number and an absolute URL, and no login
        /// may be running.
        /// </summary>
        public bool CanExecuteConfirmCommand =>
            !IsBusy && !SelectedPrefix.IsNullOrEmpty() && !PhoneNumber.IsNullOrEmpty() && IsPhoneNumberValid && _urlValidationRule.Validate(WebApiUrl);

        public ICommand ConfirmCommand { get; private set; }

        #endregion

        #region Methods

        private void Initialize()
        {
            // The list order is the picker order, and index 0 becomes the default selection.
            Prefixes = new ObservableCollection<string> { "+49", "+43", "+41", "+48", "+420", "+421", "+36", "+40", "+31", "+32", "+33", "+39", "+44", "+45", "+352" };
            SelectedPrefix = Prefixes[0];
            // The Command gets no can-execute delegate; whether login is possible is exposed only
            // through CanExecuteConfirmCommand.
            ConfirmCommand = new Command(Confirm);
        }

        private void SetBusy(bool isBusy)
        {
            IsBusy = isBusy;
            // IsBusy is part of the CanExecuteConfirmCommand condition, so the computed property
            // is re-raised with it.
            OnPropertyChanged(nameof(CanExecuteConfirmCommand));
        }

        /// <summary>
        /// async void: every exception is caught inside, and the finally block clears busy on every
        /// path, including the early return after a failed result.
        /// </summary>
        private async void Confirm()
        {
            SetBusy(true);

            try
            {
                // The trimmed number is appended to the prefix, so "+43" and " 6641234 " become
                // "+436641234". A URL that new Uri cannot parse throws here and ends in the catch
                // below.
                var result = await ServiceAccessor.WebApiBLL.TryAddStandardWebApiAsync(new Uri(WebApiUrl.Trim()), SelectedPrefix + PhoneNumber.Trim());

                if (!result.Success)
                {
                    // The name of the ResultRaport value is the key into the localized texts.
                    await ServiceAccessor.DialogManager.DisplayAlert(CurrentAction, ServiceAccessor.LocalizationManager.DynamicResourceLoader[result.ResultRaport.ToString()]);
                    return;
                }

                // A missing settings entity counts the same as an empty legal notice URL.
                var legalNoticeUrl = ServiceAccessor.WebApiBLL.CurrentWebApi.AppSpedWebApiSettingsEntity?.LegalNoticeURL;

                if (legalNoticeUrl.IsNullOrEmpty())
                {
                    await ServiceAccessor.ApplicationRuntimeManager.StartApplication();
                }
                else
                {
                    // Agree on the legal notice starts the application, disagree clears the login.
                    await ServiceAccessor.NavigationManager.GoToAction(CurrentAction, NavigationAction.Web, new WebViewModelParameter(legalNoticeUrl, true));
                }
            }
            catch (Exception ex)
            {
                // Logged first, then the raw exception message is shown to the user.
                ServiceAccessor.EventLogger.Error(ex, nameof(StartPageViewModel));
                await ServiceAccessor.DialogManager.DisplayAlert(CurrentAction, ex.Message);
            }
            finally
            {
                SetBusy(false);
            }
        }

        #endregion
    }
}
