/*
 * Tells Xamarin.Essentials which Android permission to check and request for activity recognition:
 * the single ActivityRecognition manifest permission, requested at runtime.
 */
using Xamarin.Essentials;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using Android;
using EvlaTec.Core.Interfaces.PlatformSpecific.Permissions;

namespace EvlaTec.Droid.Permissions
{
    public class ActivityRecognitionPermission : Xamarin.Essentials.Permissions.BasePlatformPermission, IActivityRecognitionPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                var permissions = new System.Collections.Generic.List<(string androidPermission, bool isRuntime)>();

                // isRuntime true makes Essentials ask the user at runtime instead of treating the
                // permission as granted at install.
                permissions.Add((Manifest.Permission.ActivityRecognition, true));

                return permissions.ToArray();
            }
        }
    }
}
