/*
 * Notification channel categories: message, route and service, numbered 0 to 2.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum NotificationChannelType
    {
        Message,
        Route,
        Service
    }
}
