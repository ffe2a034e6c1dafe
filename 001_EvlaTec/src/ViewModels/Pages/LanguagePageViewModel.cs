/*
 * Lets the user pick the app language from the cultures the localization manager supports. On
 * construction the list is filled and a starting culture is chosen: the manager's current culture
 * if it is in the list, otherwise the "en-US" entry. Each accepted selection is pushed straight to
 * the localization manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;

namespace EvlaTec.ViewModels.Pages
{
    public class LanguagePageViewModel : ViewModelBase
    {
        public CultureInfo SelectedCulture
        {
            get => _selectedCultureInfo;
            set
            {
                // Null is ignored, so when neither the current culture nor "en-US" is supported
                // the selection stays unset and the culture is not changed.
                if(value != null)
                {
                    _selectedCultureInfo = value;
                    OnPropertyChanged(nameof(SelectedCulture));
                    ServiceAccessor.LocalizationManager.SetCulture(value);
                }
            }
        }

        public ObservableCollection<CultureInfo> SupportedCultures
        {
            get => _supportedCultures;
            set
            {
                _supportedCultures = value;
                OnPropertyChanged(nameof(SupportedCultures));
            }
        }

        private ObservableCollection<CultureInfo> _supportedCultures;
        private CultureInfo _selectedCultureInfo;
        private readonly string DEFAULT_LANGUAGE_CODE = "en-US";

        public LanguagePageViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        private void Initialize()
        {
            _supportedCultures = new ObservableCollection<CultureInfo>();
            SupportedCultures = new ObservableCollection<CultureInfo>(ServiceAccessor.LocalizationManager.GetSupportedCultures());
            SelectedCulture = GetDefaultCulture();
        }

        /// <summary>
        /// Matching is by exact Name, so a current culture of "de-AT" is not matched by a listed
        /// "de-DE" and falls back to "en-US".
        /// </summary>
        private CultureInfo GetDefaultCulture()
        {
            var defaultCulture = ServiceAccessor.LocalizationManager.GetCulture();

            // if the device language isn't supported, set default language according to the default
            if (SupportedCultures.FirstOrDefault(p => p.Name.Equals(defaultCulture.Name)) == null)
            {
                defaultCulture = SupportedCultures.FirstOrDefault(p => p.Name.Equals(DEFAULT_LANGUAGE_CODE));
            }

            return defaultCulture;
        }
    }
}
