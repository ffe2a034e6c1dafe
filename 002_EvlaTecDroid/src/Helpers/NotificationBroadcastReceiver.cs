/*
 * Receives the broadcast for a push notification and opens NotificationLauncherActivity on the
 * page that the notification's type leads to.
 */
using Android.App;
using Android.Content;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Helpers;
using System;
using Xamarin.Essentials;
using static Android.Provider.MediaStore;
using static Xamarin.Essentials.Permissions;

namespace EvlaTec.Droid.Helpers
{
    [BroadcastReceiver]
    public class NotificationBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Unregisters the shared receiver held by NotificationLauncher before anything else,
            // so each registration handles one broadcast.
            context.UnregisterReceiver(NotificationLauncher.NotificationReceiver);

            // The intent action must be the name of an FcmPushNotificationType member; Enum.Parse
            // throws for any other value.
            var notificationType = (FcmPushNotificationType)Enum.Parse(typeof(FcmPushNotificationType), intent.Action);
            NavigationAction currentAction = Xamarin.Forms.DependencyService.Get<NavigationManager>().CurrentAction;

            // Route updates open the device notifications page and chat messages open chat; any
            // other type starts nothing.
            switch (notificationType)
            {
                case FcmPushNotificationType.RouteDataUpdate:
                    StartLauncherActivity(NavigationAction.DeviceNotifications.ToString());
                    break;
                case FcmPushNotificationType.ChatMessage:
                    StartLauncherActivity(NavigationAction.Chat.ToString());
                    break;
            }
        }

        private void StartLauncherActivity(string pageToOpen)
        {
            var currentContext = Application.Context;
            var notificationLauncherActivity = new Intent(currentContext, typeof(NotificationLauncherActivity));
            // NewTask is needed to start an activity from the application context. The target page
            // travels as the NavigationAction name in the actionToOpen extra.
            notificationLauncherActivity.SetFlags(ActivityFlags.NewTask);
            notificationLauncherActivity.PutExtra("actionToOpen", pageToOpen);
            currentContext.StartActivity(notificationLauncherActivity);
        }
    }
}
