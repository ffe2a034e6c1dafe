// Stand-in for the Plugin.FirebasePushNotification package (portable part): token and data messages the phone delivers.
// The Android part (FirebasePushNotificationManager.Initialize/ProcessIntent) lives in the Android stand-in.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationImplementation Current { get; } = new FirebasePushNotificationImplementation();
    }

    /// <summary>
    /// Only OnReceived is declared here; the package's handler interface also has members for
    /// errors and opened notifications.
    /// </summary>
    public interface IPushNotificationHandler
    {
        void OnReceived(IDictionary<string, object> parameters);
    }

    public interface IFirebasePushNotification
    {
        IPushNotificationHandler NotificationHandler { get; set; }
        string Token { get; }
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<FirebasePushNotificationErrorEventArgs> OnNotificationError;
    }

    public class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        internal FirebasePushNotificationImplementation() { }

        public IPushNotificationHandler NotificationHandler { get; set; }
        public string Token { get; private set; }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        /// <summary>
        /// Declared but never raised in this stub.
        /// </summary>
        public event EventHandler<FirebasePushNotificationErrorEventArgs> OnNotificationError;

        // The messaging service hands out a registration token (a new one when none is given).
        public void SetToken(string token = null)
        {
            token = token ?? Guid.NewGuid().ToString("N");
            // Giving the current token again raises no OnTokenRefresh; Token stays null until the
            // first SetToken.
            if (token == Token)
                return;
            Token = token;
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        // A data message arrives.
        public void Deliver(IDictionary<string, object> data)
        {
            NotificationHandler?.OnReceived(data);
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationErrorEventArgs : EventArgs
    {
        public FirebasePushNotificationErrorEventArgs(string message) { Message = message; }
        public string Message { get; }
    }
}
