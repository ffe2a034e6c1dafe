/*
 * Opens two system settings screens from shared code: the app's own details page, where its
 * permissions can be changed, and the location source settings.
 */
using System;
using Android.App;
using Android.Content;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using Xamarin.Essentials;

namespace EvlaTec.Droid.DependencyServices
{
    public class AndroidDeviceSettingsService : IDeviceSettingsService
    {
        public void OpenAppPermissionSettings()
        {
            var action = Android.Provider.Settings.ActionApplicationDetailsSettings;
            // The "package:" URI tells the application details screen which app to show.
            var packageUri = Android.Net.Uri.Parse("package:" + Application.Context.PackageName);
            using (var settingsIntent = new Intent(action, packageUri))
            {
                // NewTask lets the settings screen open as its own task. If there is no current
                // activity, nothing opens.
                settingsIntent.SetFlags(ActivityFlags.NewTask);

                Platform.CurrentActivity?.StartActivity(settingsIntent);
            }
        }

        public void TurnOnLocationPrompt()
        {
            var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            intent.SetFlags(ActivityFlags.NewTask);
            // Starting from the application context rather than an activity is why NewTask is set
            // on the line above.
            Application.Context.StartActivity(intent);
        }
    }
}
