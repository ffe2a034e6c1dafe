/*
 * Subscribes to Google Play activity recognition updates for as long as the service lives.
 * OnCreate builds a PendingIntent aimed at DetectedActivitiesIntentService and registers it with
 * the client. OnDestroy unregisters that same PendingIntent. Results never pass through this
 * class, because Play services starts DetectedActivitiesIntentService with each one. Success and
 * failure of both calls are only logged.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Gms.Location;
using EvlaTec.Core.Interfaces.Helpers;
using Xamarin.Forms;
using EvlaTec.Droid.Urils;
using EvlaTec.Droid.Urils.AndroidTaskUtils;
using EvlaTec.Core.Common;
using EvlaTec.Droid.Services.IntentServices;

namespace EvlaTec.Droid.Services.BackgroundServices
{
    [Service]
    public class UserActivityRecognitionBackgroundService : Service
    {
        private IEventLogger m_EventLogger;

        private ActivityRecognitionClient _activityRecognitionClient;
        private Intent _serviceIntent;
        private PendingIntent _pendingIntent;

        public override void OnCreate()
        {
            base.OnCreate();

            m_EventLogger = DependencyService.Get<IEventLogger>();

            _activityRecognitionClient = new ActivityRecognitionClient(this);
            _serviceIntent = new Intent(this, typeof(DetectedActivitiesIntentService));
            // Request code 1 with UpdateCurrent yields a matching PendingIntent, which
            // RemoveActivityUpdates needs in order to cancel the earlier request.
            _pendingIntent = PendingIntent.GetService(this, 1, _serviceIntent, PendingIntentFlags.UpdateCurrent);

            // Subscribing in OnCreate rather than OnStartCommand means repeated start commands do
            // not request updates again.
            RequestActivityUpdates();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            base.OnStartCommand(intent, flags, startId);
            // Sticky: if the process is killed, the system recreates the service, and OnCreate
            // subscribes again.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            RemoveActivityUpdates();
        }
        private void RequestActivityUpdates()
        {
            if (_activityRecognitionClient == null)
                return;

            try
            {
                // 30000 ms is the requested detection interval, roughly one result every 30
                // seconds. Play services may deliver results more or less often.
                var requestActivityUpdatesTask = _activityRecognitionClient.RequestActivityUpdates(30000, _pendingIntent);
                __AddListeners(requestActivityUpdatesTask, false);
            }
            catch(System.Exception ex)
            {
                m_EventLogger.Error(ex, "RequestActivityUpdates");
            }
        }

        private void RemoveActivityUpdates()
        {
            if (_activityRecognitionClient == null)
                return;

            try
            {
                var removeActivityUpdatesTask = _activityRecognitionClient.RemoveActivityUpdates(_pendingIntent);
                __AddListeners(removeActivityUpdatesTask, true);
            }
            catch(System.Exception ex)
            {
                m_EventLogger.Error(ex, "RemoveActivityUpdates");
            }
        }

        /// <summary>
        /// isStopped only selects the success log message. Play services runs both listeners on the
        /// main thread by default.
        /// </summary>
        private void __AddListeners(Android.Gms.Tasks.Task task, bool isStopped)
        {
            task.AddOnFailureListener(new OnFailureListener((ex) =>
                    m_EventLogger.Error(ex, "__AddListeners")));

            task.AddOnSuccessListener(new OnSuccessListener((result) =>
            {
                // Success is logged only when API tracing is on, while failures are always logged.
                if (Settings.IsAPITracingEnabled)
                    m_EventLogger.Info(isStopped ? "Successfully removed activity updates" : "Successfully requested activity updates", "__AddListeners");
            }));
        }

        public override IBinder OnBind(Intent intent)
        {
            throw null;
        }
    }
}
