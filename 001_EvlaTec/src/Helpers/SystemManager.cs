/*
 * Turns the app's four-part version string and the server's minimum supported version into numbers
 * that can be compared. Initialize must run before any other call, as it sets the system info
 * source and the web API business object that the getters read.
 */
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
        /// Returns 0.0 when no current web API is set or its minimum version is null or empty.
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
                // The main number is scaled so that minor numbers (below a million) compare as
                // whole numbers, so "1.10" ranks above "1.9". InvariantCulture reads the parts
                // alike on every device locale.
                returnValue = Convert.ToDouble(versionArray[mainIndex], CultureInfo.InvariantCulture) * 1000000 + Convert.ToDouble(versionArray[minorIndex], CultureInfo.InvariantCulture);
            }

            return returnValue;
        }
    }
}
