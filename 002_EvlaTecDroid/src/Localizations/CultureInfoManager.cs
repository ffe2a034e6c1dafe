/*
 * Supplies cultures to shared code: the app's current culture, the device's culture mapped to a
 * .NET name, and the cultures that have their own resource set. It also sets the cultures of the
 * calling thread. GetDeviceCultureInfo falls back in steps until it reaches a culture .NET knows.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Helpers;
using EvlaTec.Localizations;
using Java.Util;
using System.Threading;

namespace EvlaTec.Droid.Localizations
{
    public class CultureInfoManager : ICultureInfoManager
    {
        public CultureInfo GetAppCultureInfo()
        {
            return DynamicResourceLoader.Instance.CurrentCultureInfo;
        }
        public CultureInfo GetDeviceCultureInfo()
        {
            // English is the final fallback if neither the mapped name nor its language code is a
            // known culture.
            var netLanguage = "en"; 

            Locale androidLocale = Locale.Default;
            // Java locales use underscores, so "en_US" becomes "en-US". A few names .NET lacks are
            // then rewritten, for example "in_ID" to "id-ID" and "gsw_CH" to "de-CH".
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch(CultureNotFoundException)
            {
                try
                {
                    // The second try uses the language code that PlatformCulture reports for the
                    // name, with "gsw" rewritten to "de-CH".
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(netLanguage)));
                }
                catch(CultureNotFoundException)
                {
                    ci = new CultureInfo("en"); 
                }
            }

            return ci;
        }

        public List<CultureInfo> GetSupportedCultures()
        {
            var validCultures = new List<CultureInfo>();
            var defaultCultureResourceSet = new System.Resources.ResourceManager(typeof(AppSpedResources));

            CultureInfo[] cultureInfo = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            CultureInfo ci = null;

            for (int count = 0; count < cultureInfo.Count(); count++)
            {
                ci = cultureInfo[count];
                // With tryParents false, a culture counts only when a resource set exists for that
                // culture itself, not for a parent or neutral culture.
                if (defaultCultureResourceSet.GetResourceSet(ci, true, false) != null)
                {
                    // Cultures with an empty name are skipped.
                    if (!ci.Name.Equals(string.Empty))
                        validCultures.Add(ci);
                }
            }

            return validCultures;
        }

        /// <summary>
        /// Sets both the culture and the UI culture on the calling thread only; other threads keep
        /// their own.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }        

        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms";
                    break;
                case "in-ID":
                    netLanguage = "id-ID";
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH";
                    break;
            }
            return netLanguage;
        }      

        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; 
            if (platCulture.LanguageCode == "gsw")
            {
                netLanguage = "de-CH";
            }
            return netLanguage;
        }
    }
}
