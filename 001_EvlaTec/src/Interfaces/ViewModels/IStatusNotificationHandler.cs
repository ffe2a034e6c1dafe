/*
 * Contract for types that refresh a status when UpdateStatus is called.
 */
namespace EvlaTec.Interfaces.ViewModels
{
    public interface IStatusNotificationHandler
    {
        void UpdateStatus();
    }
}
