/*
 * Reads the version name of the app's own package from the Android package manager.
 */
using Android.App;
using Android.Content.PM;
using Android.Util;
using EvlaTec.Core.Interfaces.PlatformSpecific;

namespace EvlaTec.Droid.Helpers
{
    public class SystemInfo : ISystemInfo
    {
        public string GetApplicationVersion()
        {
            var context = Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }
    }
}
