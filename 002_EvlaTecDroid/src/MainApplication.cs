/*
 * Runs once per process before any activity and sets up current-activity tracking,
 * Xamarin.Essentials and the Firebase push manager with the application context.
 */
using System;
using Android.App;
using Android.Runtime;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;

namespace EvlaTec.Droid
{
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            CrossCurrentActivity.Current.Init(this);
            Xamarin.Essentials.Platform.Init(this);
            FirebasePushNotificationManager.Initialize(this, false);
        }
    }
}
