/*
 * Receives the activity recognition results that Play services delivers through the PendingIntent
 * from UserActivityRecognitionBackgroundService. It stores the most probable activity as a
 * UserActivityType in the shared IUserActivityDetectionService. Each result overwrites the
 * previous value; nothing is queued or averaged.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Gms.Location;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Common.Enumes;
using Xamarin.Forms;
using EvlaTec.Core.Interfaces.PlatformSpecific;

namespace EvlaTec.Droid.Services.IntentServices
{
    /// <summary>
    /// Not exported, so only this app can start it, including through the PendingIntent handed to
    /// Play services.
    /// </summary>
    [Service(Exported = false)]
    public class DetectedActivitiesIntentService : IntentService
    {
        private IUserActivityDetectionService _userActivityRecognitionService;

        public override void OnCreate()
        {
            base.OnCreate();

            // Resolved once per instance. An IntentService stops when its queue empties, so a
            // later result creates a new instance and this runs again.
            _userActivityRecognitionService = DependencyService.Get<IUserActivityDetectionService>();
        }

        /// <summary>
        /// IntentService runs this on a worker thread, one intent at a time. An intent without a
        /// recognition result changes nothing.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            // ExtractResult returns null for an intent without a recognition result, which the
            // null-conditional and null check handle.
            var result = ActivityRecognitionResult.ExtractResult(intent);
            var activity = result?.MostProbableActivity;
            if (activity == null)
                return;

            // Each listed Play services code maps to the UserActivityType of the same name. Any
            // other code falls back to Unknown.
            _userActivityRecognitionService.SetCurrentActivityType(activity.Type switch
            {
                DetectedActivity.InVehicle => UserActivityType.InVehicle,
                DetectedActivity.OnBicycle => UserActivityType.OnBicycle,
                DetectedActivity.OnFoot => UserActivityType.OnFoot,
                DetectedActivity.Running => UserActivityType.Running,
                DetectedActivity.Still => UserActivityType.Still,
                DetectedActivity.Tilting => UserActivityType.Tilting,
                DetectedActivity.Walking => UserActivityType.Walking,
                DetectedActivity.Unknown => UserActivityType.Unknown,
                _ => UserActivityType.Unknown,
            });
        }
    }
}
