/*
 * Log event severities, ordered by number: Info 0, Warning 1, Error 2.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum EventType
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }
}
