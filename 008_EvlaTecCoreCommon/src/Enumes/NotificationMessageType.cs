/*
 * Notification message amounts: None, Single, Few and Multiple, numbered 0 to 3.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum NotificationMessageType
    {
        None,
        Single,
        Few,
        Multiple
    }
}
