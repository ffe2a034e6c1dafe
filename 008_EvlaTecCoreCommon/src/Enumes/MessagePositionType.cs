/*
 * Where a message sits in a run of messages: alone, first, middle or last.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum MessagePositionType
    {
        Single,
        First,
        Middle,
        Last
    }
}
