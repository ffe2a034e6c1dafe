/*
 * Builds the intents, channels and notifications that NotificationLauncher and the foreground
 * service post. Push notifications pass through GetMainIntentForRoute or
 * GetMainIntentForChatMessage, then GetNotificationBuilder, then GetNotification, in that order.
 * The service notification uses GetServiceNotification and UpdateServiceNotification under one
 * fixed ID. On API 26 and later, both builders first get a channel from CreateNotificationChannel,
 * which returns the ID the builder needs.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Droid.Services;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Localizations;
using System.Linq;
using NotificationManager = Android.App.NotificationManager;

namespace EvlaTec.Droid.Helpers
{
    public class NotificationHelper
    {
        /// <summary>
        /// The service notification uses this fixed ID, so an update replaces it rather than adding
        /// a second notification.
        /// </summary>
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;
        /// <summary>
        /// The notification type name becomes the intent action, and the route number rides in the
        /// routeId extra for MainActivity to read.
        /// </summary>
        public Intent GetMainIntentForRoute(Context currentContext, string actionName,int routeId)
        {
            Intent mainActivityIntent = new Intent(currentContext, typeof(MainActivity));
            mainActivityIntent.SetAction(actionName);
            mainActivityIntent.PutExtra("routeId", routeId);
            return mainActivityIntent;
        }
        /// <summary>
        /// Carries the sender and the canBeHandled flag as extras, in place of a route number.
        /// </summary>
        public Intent GetMainIntentForChatMessage(Context currentContext, string actionName, string senderId,bool canBeHandled)
        {
            Intent mainActivityIntent = new Intent(currentContext, typeof(MainActivity));
            mainActivityIntent.SetAction(actionName);
            mainActivityIntent.PutExtra("canBeHandled", canBeHandled);
            mainActivityIntent.PutExtra("senderId", senderId);
            return mainActivityIntent;
        }
        public Notification.Builder GetNotificationBuilder(FcmPushNotificationType notificationType, string title, string text, Intent mainIntent)
        {
            var channelId = string.Empty;
            var currentContext = Application.Context;
            Notification.Builder builder = null;

            // Channels exist only from API 26; older versions use the builder without one.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Chat messages use the message channel. Every other type, not only route updates,
                // goes to the route channel.
                if (notificationType == FcmPushNotificationType.ChatMessage)
                {
                    channelId = CreateNotificationChannel(NotificationChannelType.Message);
                }
                else
                {
                    channelId = CreateNotificationChannel(NotificationChannelType.Route);
                }
                builder = new Notification.Builder(currentContext, channelId);
            }
            else
            {
                builder = new Notification.Builder(currentContext);
            }

            // The request code is the notification's ID, so each shown notification keeps its own
            // extras; UpdateCurrent gives a reused ID the new extras. OneShot lets the intent be sent
            // only once.
            var pendingIntent = PendingIntent.GetActivity(currentContext, GetNotificationId(), mainIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            builder.SetContentIntent(pendingIntent);
            builder.SetContentTitle(title);
            builder.SetContentText(text);
            // Each notification is marked as the summary of its group.
            builder.SetGroupSummary(true);
            builder.SetDefaults(NotificationDefaults.Sound);
            // Only these two types get a group and a small icon; any other type gets neither.
            switch(notificationType)
            {
                case FcmPushNotificationType.ChatMessage:
                    builder.SetGroup("com.obtelio.appsped.MESSAGES");
                    builder.SetSmallIcon(Resource.Drawable.baseline_notification_important_24);
                    break;
                case FcmPushNotificationType.RouteDataUpdate:
                    builder.SetGroup("com.obtelio.appsped.ROUTES");
                    builder.SetSmallIcon(Resource.Drawable.baseline_local_shipping_24);
                    break;
            }

            return builder;
        }
        public Notification GetServiceNotification(AndroidForegroundService service)
        {
            // The compat builder takes a channel ID on every version; below API 26, the empty ID
            // passed here is not used.
            AndroidX.Core.App.NotificationCompat.Builder builder = null;

            if(Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channelId = CreateNotificationChannel(NotificationChannelType.Service);
                builder = new NotificationCompat.Builder(service, channelId);

            }
            else
            {
                builder = new NotificationCompat.Builder(service, string.Empty);
            }

  
            // The title is read from the resource loader on each build, so a rebuilt notification
            // shows the current text.
            builder.SetContentTitle(DynamicResourceLoader.Instance["ApplicationServiceNotificationTitle"]);
            builder.SetContentIntent(service.BuildIntentToShowMainActivity());
            builder.SetSmallIcon(EvlaTec.Droid.Resource.Drawable.logo32x32);
            // Ongoing keeps the user from swiping the notification away. OnlyAlertOnce stops
            // reposts from UpdateServiceNotification from alerting again.
            builder.SetOngoing(true);
            builder.SetOnlyAlertOnce(true);

            return builder.Build();
        }
        public void UpdateServiceNotification(AndroidForegroundService service)
        {
            if (Application.Context.GetSystemService(Context.NotificationService) is NotificationManager notificationManager)
            {
                var title = DynamicResourceLoader.Instance["ApplicationTitle"];
                // Calling Notify with the same ID replaces the shown service notification in
                // place.
                notificationManager.Notify(SERVICE_RUNNING_NOTIFICATION_ID, GetServiceNotification(service));
            }
        }

        public Notification GetNotification(Notification.Builder builder, NotificationBroadcastReceiver NotificationReceiver,string actionName)
        {
            var currentContext = Application.Context;

            Notification notification = builder.Build();
            // AutoCancel dismisses the notification when the user taps it.
            notification.Flags = NotificationFlags.AutoCancel;

            return notification;
        }

        /// <summary>
        /// Derives an ID from how many route and message notifications INotificationManager
        /// reports. With 2 route and 3 message notifications it returns 100 + 2 + 3 + 1 = 106; with
        /// none, it returns 101.
        /// </summary>
        public int GetNotificationId()
        {
            var baseNumber = 100;

            var notificationManager = Xamarin.Forms.DependencyService.Get<INotificationManager>();

            return baseNumber + notificationManager.GetRouteNotifications().Count() +  notificationManager.GetMessageNotifications().Count() + 1;
        }
        /// <summary>
        /// Creates the channel for the given type and returns its ID. Creating a channel whose ID
        /// already exists adds no new one, so this can run before each notification without
        /// duplicating channels.
        /// </summary>
        public string CreateNotificationChannel(NotificationChannelType channelType)
        {
            var channelId = string.Empty;

     
            var mNotificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            NotificationChannel channel = null; 
            switch(channelType)
            {
                case NotificationChannelType.Message:
                    channelId = "com.obtelio.appsped.MESSAGE_CHANNEL";
                    channel = new NotificationChannel(channelId, "Message notification", NotificationImportance.Default);
                    break;
                case NotificationChannelType.Route:
                    channelId = "com.obtelio.appsped.ROUTE_CHANNEL";
                    channel = new NotificationChannel(channelId, "Route notifications", NotificationImportance.Default);
                    break;
                // The service channel has minimum importance, shows no badge and plays no sound,
                // which keeps the ongoing notification quiet.
                case NotificationChannelType.Service:
                    channelId = "com.obtelio.appsped.SERVICE_CHANNEL";
                    channel = new NotificationChannel(channelId, "Service notification", NotificationImportance.Min);
                    channel.SetShowBadge(false);
                    channel.SetSound(null, null);
                    break;
            }

            // NotificationChannel needs API 26, so this must only be called on that level or
            // later, as both builders here do.
            mNotificationManager.CreateNotificationChannel(channel);

            return channelId;
        }
    }
}
