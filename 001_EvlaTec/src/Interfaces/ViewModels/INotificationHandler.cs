/*
 * Contract for types that refresh their notifications when UpdateNotifications is called.
 */
namespace EvlaTec.Interfaces.ViewModels
{
    public interface INotificationHandler
    {
        void UpdateNotifications();
    }
}
