using EvlaTec.Core.BLL;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Interfaces.Helpers;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace EvlaTec.Helpers
{
    public class SystemManager : ISystemManager, IServiceAccessorInjectionTarget
    {
        public SystemManager()
        {

        }

        public void Initialize(ServiceAccessor serviceAccessor)
        {
            SystemInfo = DependencyService.Get<ISystemInfo>();
            WebApiBLL = serviceAccessor.WebApiBLL;
        }

        public ISystemInfo SystemInfo { get; private set; }

        public WebApiBLL WebApiBLL { get; private set; }

        public double GetBaseApplicationVersion()
        {
            return ConvertToComparable(this.GetApplicationVersion(), true);
        }

        /// <summary>
        /// Returns 0.0 when no web API is current or the setting is null or empty, so any app
        /// version compares as high enough.
        /// </summary>
        public double GetMinimumApplicationSupportedVersion(bool isBase)
        {
            double returnValue = 0.0;
            string minimumSupportedVersion = WebApiBLL.CurrentWebApi?.AppSpedWebApiSettingsEntity.MinimumSupportedAppSpedVersion;
            if (minimumSupportedVersion != null && minimumSupportedVersion != string.Empty)
            {
                returnValue = this.ConvertToComparable(minimumSupportedVersion, isBase);
            }

            return returnValue;
        }

        public double GetPlatformApplicationVersion()
        {
            return ConvertToComparable(this.GetApplicationVersion(), false);
        }

        public string GetApplicationVersion()
        {
            return this.SystemInfo.GetApplicationVersion();
        }

        private double ConvertToComparable(string version, bool isBase)
        {
            int mainIndex = isBase ? 0 : 2;
            int minorIndex = isBase ? 1 : 3;
            double returnValue = 0.0;

            var versionArray = version.Split('.');
            if ((versionArray?.Count() ?? 0) == 4)
            {
                // Joining the parts into one decimal compares minor numbers as fractions, so
                // "1.10" (1.1) ranks below "1.9" (1.9). InvariantCulture keeps the dot as the
                // decimal separator on every device locale.
                returnValue = Convert.ToDouble(versionArray[mainIndex] + "." + versionArray[minorIndex], CultureInfo.InvariantCulture);
            }

            return returnValue;
        }
    }
}
