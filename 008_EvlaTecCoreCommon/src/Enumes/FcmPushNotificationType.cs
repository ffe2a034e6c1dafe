/*
 * Push message types by number, with 0 meaning none. Aliases share values, so value 1 has two
 * names and values 2 and 3 have three each; names that share a value compare equal.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum FcmPushNotificationType
    {
        None = 0,
        User_Sent_New_Message = 1,
        MESSAGE_READEN = User_Sent_New_Message,
        Received_Message_was_Added_to_Eventlog = 2,
        CHAT_MESSAGE = Received_Message_was_Added_to_Eventlog,
        ChatMessage = Received_Message_was_Added_to_Eventlog,
        Tour_was_updated = 3,
        ROUTE = Tour_was_updated,
        RouteDataUpdate = Tour_was_updated
    }
}
