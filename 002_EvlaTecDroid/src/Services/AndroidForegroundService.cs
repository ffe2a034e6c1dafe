/*
 * Android foreground service that keeps location listening and periodic cache synchronization
 * running. OnCreate resolves the geolocation handler and sync service and creates a Handler. The
 * first OnStartCommand shows the persistent notification, starts geolocation on a pool thread, and
 * then schedules the first sync. Each sync posts the next one after the interval. m_IsStarted
 * blocks repeat starts and ends the loop once OnDestroy clears it.
 */
using System;
using System.Threading.Tasks;
using EvlaTec.Core.Common;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Services;
using EvlaTec.Core.Services.Handlers;
using EvlaTec.Droid.Helpers;
using EvlaTec.Localizations;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;

namespace EvlaTec.Droid.Services
{
    [Service]
    public class AndroidForegroundService : Service
    {
        private bool m_IsStarted;
        private GeolocationListenerServiceHandler m_GeolocationListenerServiceHandler;
        private CacheSynchronizationService m_CacheSynchronizationService;
        private Handler m_CacheSynchronizationHandler;
        private NotificationHelper _notificationHelper;

        public override void OnCreate()
        {
            base.OnCreate();

            _notificationHelper = new NotificationHelper();

            m_GeolocationListenerServiceHandler = DependencyService.Get<GeolocationListenerServiceHandler>();
            m_CacheSynchronizationService = DependencyService.Get<CacheSynchronizationService>();
            // new Handler() binds to the looper of the thread running OnCreate, the main thread
            // for a service, so posted syncs begin there.
            m_CacheSynchronizationHandler = new Handler();

            DynamicResourceLoader.Instance.LanguageChangedCommand.AddAction(GetType(), LanguageChanged);
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Later start commands, such as a second Start from AndroidBackgroundService, skip
            // setup, so geolocation and the sync loop are not started twice.
            if (!m_IsStarted)
            {
                // Runs synchronously, so the service is in the foreground before any async work
                // begins.
                RegisterForegroundService();
                Task.Run(async () => 
                {
                    await m_GeolocationListenerServiceHandler.StartAsync();
                    // The first sync is scheduled only after geolocation has started. With a
                    // 5-minute interval, that is 300000 ms from then. Convert.ToInt32 throws if
                    // the interval exceeds about 24.8 days.
                    m_CacheSynchronizationHandler.PostDelayed(SynchronizationAction, Convert.ToInt32(Settings.SynchronizationInterval.TotalMilliseconds));
                });
                // Set right after queuing the task, not inside it, so a start command that arrives
                // while geolocation is starting is already ignored.
                m_IsStarted = true;
            }

            // NotSticky: if the system kills the process, the service stays down until Start is
            // called again.
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means clients can only start this service, not bind to it.
            return null;
        }

        public override void OnDestroy()
        {
            // This removes only a callback that is still queued; one posted by a run still in
            // progress finds the service stopped.
            m_CacheSynchronizationHandler.RemoveCallbacks(SynchronizationAction);
            m_CacheSynchronizationService.Dispose();
            StopForeground(true);
            // Cleared so the next sync run ends the loop and LanguageChanged no longer touches the
            // notification.
            m_IsStarted = false;
            base.OnDestroy();
        }

        private void LanguageChanged()
        {
            // Skips the update when the service was created but never started, so no notification
            // appears without a foreground start.
            if (m_IsStarted)
                _notificationHelper.UpdateServiceNotification(this);
        }

        /// <summary>
        /// The next run is posted from finally, so a failed sync still keeps the loop going. The
        /// interval counts from the end of each sync. A run that comes after OnDestroy does nothing
        /// and posts no next one.
        /// </summary>
        private async void SynchronizationAction()
        {
            if (!m_IsStarted)
                return;

            // SynchronizeAsync runs on a pool thread. Posting the next run from there is allowed,
            // because the Handler still delivers it on its own looper.
            await Task.Run(async() => 
            {
                try
                {
                    await m_CacheSynchronizationService.SynchronizeAsync();
                }
                finally
                {
                    m_CacheSynchronizationHandler.PostDelayed(SynchronizationAction, Convert.ToInt32(Settings.SynchronizationInterval.TotalMilliseconds));
                }
            });
        }

        private void RegisterForegroundService()
        {
            // 10000 is the notification ID. Android rejects zero as a foreground notification ID.
            StartForeground(10000, _notificationHelper.GetServiceNotification(this));
        }

        /// <summary>
        /// Builds a tap action that brings MainActivity forward. SingleTop plus ClearTop reuse an
        /// existing instance and close activities above it. UpdateCurrent with request code 0
        /// replaces the extras of a matching earlier PendingIntent.
        /// </summary>
        public PendingIntent BuildIntentToShowMainActivity()
        {
            var notificationIntent = new Intent(this, typeof(global::MainActivity));

            notificationIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            return PendingIntent.GetActivity(this, 0, notificationIntent, PendingIntentFlags.UpdateCurrent);
        }
    }
}
