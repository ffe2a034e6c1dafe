/*
 * Reasons a web API setting changed. UserIDChanged aliases ChangedUserId, so the values run from 0
 * to 5.
 */
namespace EvlaTec.Core.Common.Enumes
{
    public enum WebApiChangedReason
    {
        Added,
        Updated,
        Edit,
        ChangedUserId,
        UserIDChanged = ChangedUserId,
        Exception,
        NoInternetConnection
    }
}
