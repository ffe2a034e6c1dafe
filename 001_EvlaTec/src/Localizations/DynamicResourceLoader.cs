using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.DataClasses;
using EvlaTec.Interfaces.Helpers;

namespace EvlaTec.Localizations
{
    /// <summary>
    /// Gives the texts by key in the current language. XAML binds to the indexer
    /// ("[Key]" with Source=Instance), so every bound text follows a change of language.
    /// </summary>
    public class DynamicResourceLoader : INotifyPropertyChanged, IDisposable
    {
        private readonly ResourceManager _resourceManager;
        private readonly IEventLogger _eventLogger;

        public DynamicResourceLoader(ResourceManager resourceManager, ILocalizationManager localizationManager, IEventLogger eventLogger)
        {
            _resourceManager = resourceManager;
            _eventLogger = eventLogger;
            CurrentCultureInfo = localizationManager.GetDefaultCulture() ?? CultureInfo.CurrentUICulture;
            LanguageChangedCommand = new ActionCollection();
            Instance = this;
        }

        public static DynamicResourceLoader Instance { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public CultureInfo CurrentCultureInfo { get; private set; }

        /// <summary>
        /// Runs each registered action after the language has changed.
        /// </summary>
        public ActionCollection LanguageChangedCommand { get; private set; }

        /// <summary>
        /// A key without a text gives the key itself, so the gap shows and is logged.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string value = _resourceManager.GetString(key, CurrentCultureInfo);
                if (value == null)
                {
                    _eventLogger?.Warning(message: "There is no translated text with key: " + key);
                    return key;
                }

                return value;
            }
        }

        public void UpdateLocalizations(CultureInfo cultureInfo)
        {
            CurrentCultureInfo = cultureInfo;

            // A null name refreshes every binding on this object, each indexer key included.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            LanguageChangedCommand.Execute();
        }

        /// <summary>
        /// The loader stays usable after this: LocalizationManager keeps the same instance for
        /// the next login.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
