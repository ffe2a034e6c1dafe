/*
 * Contracts that each platform implements: background work, the app version, collection of
 * unhandled exceptions, user activity recognition, map sharing and navigation, and notifications.
 * The notification launcher shows route and chat pushes typed by the push notification contracts.
 * IDeviceSettingsService and IActivityRecognitionPermission declare no members.
 */
using System;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Models;

namespace EvlaTec.Core.Interfaces.PlatformSpecific
{
    public interface IBackgroundService
    {
        void Start();
        void Stop();
    }

    public interface ISystemInfo
    {
        string GetApplicationVersion();
    }

    public interface IUnhandledExceptionCollectorService : IDisposable
    {
        event EventHandler<Exception> UnhandledException;
    }

    public interface IUserActivityDetectionService
    {
        UserActivityType GetCurrentActivity();
        void SetCurrentActivityType(UserActivityType activityType);
        void StartService();
        void StopService();
    }

    public interface IDeviceSettingsService
    {
    }

    public interface IDataSharing
    {
        bool IsMapProviderInstalled();
        bool ShareLocation(string lattitude, string longitude, string label);
        bool OpenNavigation(string lattitude, string longitude);
    }

    public interface INotificationLauncher
    {
        void RemoveAllNotifications();
        /// <summary>
        /// A route notification is given its display text ready-made, while a chat notification
        /// gets a flag instead of text.
        /// </summary>
        void DisplayNotification(IRoutePushNotification notificationParameters, string routeNotificationText);
        void DisplayNotification(IChatMessagePushNotification notificationParameters, bool canBeHandled);
        void DisplayToast(string title, string message);
    }
}

namespace EvlaTec.Core.Interfaces.PlatformSpecific.Permissions
{
    public interface IActivityRecognitionPermission
    {
    }
}
