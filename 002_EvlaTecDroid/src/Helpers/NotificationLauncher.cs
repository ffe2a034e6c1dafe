/*
 * Posts route and chat push notifications through NotificationHelper, shows a styled toast and
 * clears posted notifications. Both DisplayNotification overloads build a MainActivity intent,
 * wrap it in a builder and hand it to Notify with an ID from GetNotificationId. The static
 * NotificationReceiver is the receiver instance that NotificationBroadcastReceiver unregisters
 * when a broadcast arrives.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Models;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.DataClasses;
using EvlaTec.Droid.Services;
using EvlaTec.Localizations;
using Xamarin.Forms.Platform.Android;

namespace EvlaTec.Droid.Helpers
{
    public class NotificationLauncher : INotificationLauncher
    {
        /// <summary>
        /// A single shared instance, so that registering and unregistering refer to the same
        /// object.
        /// </summary>
        public static NotificationBroadcastReceiver NotificationReceiver { get; } = new NotificationBroadcastReceiver();
        private NotificationHelper _notificationHelper;

        public NotificationLauncher()
        {
            _notificationHelper = new NotificationHelper();
        }

        public void RemoveAllNotifications()
        {
            NotificationManager notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            // Cancels the notifications this app has posted.
            notificationManager.CancelAll();
        }

        public void DisplayNotification(IRoutePushNotification notificationParameters, string routeNotificationText)
        {
            var actionStr = notificationParameters.MessageType.ToString();
            var currentContext = Application.Context;

            var mainIntent = _notificationHelper.GetMainIntentForRoute(currentContext, actionStr, notificationParameters.TourNo);
            // The route text becomes the title and the tour number becomes the body text.
            var builder = _notificationHelper.GetNotificationBuilder(FcmPushNotificationType.RouteDataUpdate, routeNotificationText, notificationParameters.TourNo.ToString(), mainIntent);
            // GetNotificationId is called again here, after GetNotificationBuilder has already
            // used it for the pending intent's request code.
            Notify(builder, actionStr, _notificationHelper.GetNotificationId());
        }

        public void DisplayNotification(IChatMessagePushNotification notificationParameters,bool canBeHandled)
        {
            var actionStr = notificationParameters.MessageType.ToString();
            var currentContext = Application.Context;

            var mainIntent = _notificationHelper.GetMainIntentForChatMessage(currentContext, actionStr, notificationParameters.SenderId, canBeHandled);
            // The sender ID becomes the title and the message text becomes the body.
            var builder = _notificationHelper.GetNotificationBuilder(FcmPushNotificationType.ChatMessage, notificationParameters.SenderId, notificationParameters.MessageText, mainIntent);
            Notify(builder, actionStr, _notificationHelper.GetNotificationId());
        }

        public void DisplayToast(string title, string message)
        {
            var theme = new AppSpedTheme();
            // Reads the background colour from the app's shared Xamarin.Forms resources; the cast
            // requires that entry to be a Color.
            var backgroundColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["AppNameBackgroundColor"];
            var layoutInflater = Application.Context.GetSystemService(Context.LayoutInflaterService) as Android.Views.LayoutInflater;
            var view = layoutInflater.Inflate(Resource.Layout.CustomToastLayout, null);
            var toastMessage = view.FindViewById<Android.Widget.TextView>(Resource.Id.toastMessage);
            var toastTitle = view.FindViewById<Android.Widget.TextView>(Resource.Id.toastTitle);
            var toastLayout = view.FindViewById<Android.Widget.LinearLayout>(Resource.Id.toastLayout);
            toastMessage.SetText(message, Android.Widget.TextView.BufferType.Normal);
            toastTitle.SetText(title, Android.Widget.TextView.BufferType.Normal);
            toastLayout.SetBackgroundColor(backgroundColor.ToAndroid());
            // A custom view replaces the standard toast layout. The toast is shown for the long
            // duration, stretched across the bottom of the screen.
            var androidToast = new Android.Widget.Toast(Application.Context) { View = view, Duration = Android.Widget.ToastLength.Long };
            androidToast.SetGravity(Android.Views.GravityFlags.FillHorizontal | Android.Views.GravityFlags.Bottom, 0, 0);
            androidToast.Show();
        }
        private void Notify(Notification.Builder builder, string actionName, int notificationId)
        {
            var currentContext = Application.Context;

            var notification = _notificationHelper.GetNotification(builder, NotificationReceiver, actionName);

            if (currentContext.GetSystemService(Context.NotificationService) is NotificationManager notificationManager)
            {
                // A notification posted with an ID already in use replaces the one shown under
                // that ID.
                notificationManager.Notify(notificationId, notification);
            }
        }
    }
}
