/*
 * Supplies localized strings from an embedded resource set, to XAML through the extension's Text
 * key or to code through GetString. Every lookup uses the culture captured once when the type is
 * first used. The service accessor is resolved lazily from DependencyService and supplies both
 * that culture and the logger for missing keys.
 */
using EvlaTec.Helpers;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Localizations
{
    [Obsolete("TranslateExtension is deprecated, please use DynamicResourceLoader instead.")]
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// This initializer must stay above the one for ci, because static initializers run in
        /// source order and ci's initializer fills this field through the ServiceAccessor property;
        /// placed after it, this line would reset the field to null.
        /// </summary>
        private static ServiceAccessor _serviceAccessor = null;
        private const string ResourceId = "EvlaTec.Localizations.AppSpedResources";
        private static CultureInfo ci = ServiceAccessor.LocalizationManager.GetDefaultCulture();

        public static ResourceManager ResourceManager
        {
            get => ResMgr.Value;
        }

        static ServiceAccessor ServiceAccessor
        {
            get
            {
                if (_serviceAccessor == null)
                {
                    _serviceAccessor = DependencyService.Get<ServiceAccessor>();
                }
                return _serviceAccessor;
            }
        }

        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(
            () => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }
            return GetString(Text);
        }

        public static string GetString(string key)
        {
            string value = ResMgr.Value.GetString(key, ci);
            // A missing key makes ResourceManager return null; the warning is logged and null is
            // still returned to the caller.
            if (value == null)
            {
                ServiceAccessor.EventLogger.Warning(message:"There is no translated text with key: " + key);
            }
            return value;
        }
    }
}
