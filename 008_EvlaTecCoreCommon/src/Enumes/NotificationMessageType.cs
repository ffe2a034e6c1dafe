namespace EvlaTec.Core.Common.Enumes
{
    public enum NotificationMessageType
    {
        Single,
        Few,
        Multiple
    }
}
