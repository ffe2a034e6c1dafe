/*
 * Holds the supported cultures and the active culture, and applies a chosen culture to the
 * platform localizator, the static DynamicResourceLoader instance, AppSpedResources and the saved
 * Settings. Initialize sets everything up on its first call and re-applies the current culture on
 * later calls. Cultures are applied and defaults resolved only on iOS and Android; elsewhere the
 * default culture is null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

using EvlaTec.Core.Common;

using EvlaTec.Localizations;
using EvlaTec.Interfaces.Helpers;

namespace EvlaTec.Helpers
{
    public class LocalizationManager : ILocalizationManager, IServiceAccessorInjectionTarget
    {
        private DynamicResourceLoader _dynamicResourceLoader;
        private ServiceAccessor _serviceAccessor;
        private List<CultureInfo> _supportedCultures;
        private bool _isInitialized;

        public DynamicResourceLoader DynamicResourceLoader
        {
            get { return _dynamicResourceLoader; }
        }

        /// <summary>
        /// The culture name stored in Settings is what GetSavedCulture reads on the next start.
        /// </summary>
        public void SetCulture(CultureInfo ci)
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                _serviceAccessor.Localizator.SetLocale(ci);

                DynamicResourceLoader.Instance.UpdateLocalizations(ci);
                AppSpedResources.Culture = ci;

                Settings.CultureInfo = ci.Name;
            }
        }

        /// <summary>
        /// Returns the loader's current culture, or the device default when there is no loader or
        /// it has no culture; outside iOS and Android that fallback is null.
        /// </summary>
        public CultureInfo GetCulture()
        {
            CultureInfo currentCultureInfo = null;
            if(_dynamicResourceLoader?.CurrentCultureInfo != null)
            {
                currentCultureInfo = _dynamicResourceLoader.CurrentCultureInfo;
            }
            else
            {
                currentCultureInfo = GetDefaultCulture();
            }

            return currentCultureInfo;
        }

        public CultureInfo GetDefaultCulture()
        {
            CultureInfo defaultCultureInfo = null;

            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                defaultCultureInfo = _serviceAccessor.Localizator.GetDeviceCultureInfo();
            }

            return defaultCultureInfo;
        }

        /// <summary>
        /// Names must match exactly: a saved "de-DE" that is in the supported list returns that
        /// culture, while an unsupported saved name, or no saved name, falls back to
        /// GetDefaultCulture.
        /// </summary>
        public CultureInfo GetSavedCulture()
        {
            CultureInfo savedCultureInfo = null;
            var savedCultureName = Settings.CultureInfo;

            if (!savedCultureName.IsNullOrEmpty())
            {
                Func<CultureInfo, bool> Predicate = p => p.Name.Equals(savedCultureName);
                savedCultureInfo = _supportedCultures.Any(Predicate) ? _supportedCultures.FirstOrDefault(Predicate) : GetDefaultCulture();
            }
            else
            {
                savedCultureInfo = GetDefaultCulture();
            }

            return savedCultureInfo;
        }

        public List<CultureInfo> GetSupportedCultures()
        {
            return _supportedCultures;
        }

        /// <summary>
        /// The first call keeps the accessor, reads the supported cultures and creates a loader
        /// bound to this manager. Later calls only pass the loader's current culture back through
        /// SetCulture.
        /// </summary>
        public void Initialize(ServiceAccessor accessor)
        {
            if (!_isInitialized)
            {
                _isInitialized = true;

                _serviceAccessor = accessor;
                _supportedCultures = _serviceAccessor.Localizator.GetSupportedCultures();
                _dynamicResourceLoader = new DynamicResourceLoader(AppSpedResources.ResourceManager, this, _serviceAccessor.EventLogger);
            }
            else
            {
                SetCulture(_dynamicResourceLoader.CurrentCultureInfo);
            }
        }
    }
}
