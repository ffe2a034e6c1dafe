/*
 * Contract for reading the app, device and supported cultures, and for setting the locale.
 */
using System.Collections.Generic;
using System.Globalization;

namespace EvlaTec.Core.Interfaces.Helpers
{
    public interface ICultureInfoManager
    {
        CultureInfo GetAppCultureInfo();
        CultureInfo GetDeviceCultureInfo();
        List<CultureInfo> GetSupportedCultures();
        void SetLocale(CultureInfo ci);
    }
}
