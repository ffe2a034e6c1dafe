/*
 * Starts and stops AndroidForegroundService for shared code. Each call sends an explicit Intent
 * naming that type through the application context, so no activity is needed.
 */
using Android.App;
using Android.Content;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Droid.Services;
using EvlaTec.Droid.Services.BackgroundServices;

namespace EvlaTec.Droid.DependencyServices
{
    public class AndroidBackgroundService : IBackgroundService
    {
        public void Start()
        {
            StartService<AndroidForegroundService>();
        }

        public void Stop()
        {
            StopService<AndroidForegroundService>();
        }

        /// <summary>
        /// Calling this again while the service runs delivers another OnStartCommand, which
        /// AndroidForegroundService ignores once its started flag is set.
        /// </summary>
        private void StartService<T>() where T : Service
        {
             Application.Context.StartService(new Intent(Application.Context, typeof(T)));
        }

        private void StopService<T>() where T : Service
        {
             Application.Context.StopService(new Intent(Application.Context, typeof(T)));
        }
    }
}
